/*
 * Performs an instant dash. The direction comes from the player's aim gizmo or from the NPC's last
 * looked direction. A brake dust puff spawns at the right or left run-effect point, mirrored to
 * match that direction. The controller then moves by itemBasePower along the direction's x and z,
 * and the action finishes in the same call.
 */
using UnityEngine;
public class CharacterActionDash : CharacterController.Action
{

    protected override void _startAction()
    {
        Vector3 dir;
        if (controller.characterType == CharacterController.CharacterType.Player)
        {
            dir = playerController.getGizmoPointedDirection().normalized;
        }
        else
        {
            dir = npcController.lastLookedDirection.normalized;
        }

        Vector3 pos;
        // A direction with x of zero counts as left.
        if (dir.x > 0)
            pos = controller.characterPrefab.runEffectRight.position + (Vector3.forward * 0.05f);
        else
            pos = controller.characterPrefab.runEffectLeft.position + (Vector3.forward * 0.05f);

		EvilAudioManager.Self.PlaySFX3D("3DSOUND", "actionDash", controller.transform);
		GameObject dust = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_brake_dustpuff", pos, Quaternion.Euler(0f,-180f,0f)).gameObject;

        // xScale is the absolute x scale; it stays positive for rightward dashes and is negated
        // otherwise, so a scale of -1 or 1 becomes 1 or -1 to match.
        float xScale = dust.transform.localScale.x * Mathf.Sign(dust.transform.localScale.x);
        if (dir.x > 0)
        {
            dust.transform.localScale = new Vector3(xScale, dust.transform.localScale.y, dust.transform.localScale.z);
        }
        else
        {
            dust.transform.localScale = new Vector3(-xScale, dust.transform.localScale.y, dust.transform.localScale.z);
        }

        controller.move(dir.x * itemBasePower, dir.z * itemBasePower, false);

        animStateBusy = false;
        actionIsActive = false;
        finishAction();
    }

}
