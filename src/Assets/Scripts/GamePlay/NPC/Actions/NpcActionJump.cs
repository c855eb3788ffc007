/*
 * Leaps the NPC a fixed distance toward its target along a height curve, after checking before
 * start that a landing point exists. Progress runs from 0 to 1 at currentSpeed units per second
 * over distance. The position is interpolated between start and landing, plus the height from the
 * NPCJump curve. The jump animator flag clears at 60% progress or on reset.
 */
using UnityEngine;

public class NpcActionJump : CharacterController.Action
{
    public float distance;

    private Vector3? endPoint;
    private Vector3 startPoint;
    private float startTime;

    protected override bool _allowStartAction()
    {
        startPoint = controller.transform.position;
        Vector3 actionTarget = controller.transform.position + this.npcController.target.getDirection(1, true) * this.distance;

        endPoint = null;
        RaycastHit hit;
        // Casts down 100 units from 50 above the aimed point against the map layer. A landing is
        // accepted only within 2 units of the start height, where checkPosition allows the
        // collision size, and never on a harmful tile.
        if (Physics.Raycast(actionTarget+Vector3.up*50, Vector3.down, out hit, 100, (1 << GameOptions.mapLayer)))
        {
            if (Mathf.Abs(hit.point.y - startPoint.y) <= 2 && CharacterController.checkPosition(hit.point, controller.collisionSize))
            {
                this.endPoint = hit.point;
            }
        }

        if (endPoint == null || controller.getHarmfulTileRpgUnit(this.endPoint.Value) != null)
        {
            return false;
        }

        return true;
    }

    protected override void _startAction()
    {
        startTime = EvilTimer.timers[0].time;
        controller.animatorSetBool("jump", true);
    }
    protected override void _handleAction()
    {
        float jumpTime = EvilTimer.timers[0].time - startTime;

        // With distance 4 and speed 2, progress is 0.5 after 1 s, and the whole jump lasts 2 s.
        jumpTime *= 1f / distance * controller.currentSpeed;
        jumpTime = Mathf.Clamp01(jumpTime);
        float jumpHeight = EasingManager.Self.customCurvesDict["NPCJump"].Evaluate(jumpTime);

        controller.transform.position = Vector3.Lerp(startPoint, this.endPoint.Value, jumpTime) + (Vector3.up * jumpHeight);
        Vector3 jumpDir = this.endPoint.Value - this.startPoint;
        controller.setLookDirection(jumpDir.x);

        if (jumpTime >= 0.6f)
        {
            controller.animatorSetBool("jump", false);
        }

        // Clamp01 makes progress land exactly on 1, so this equality is reached.
        if (jumpTime == 1)
        {
            finishAction(true);
        }
    }

    protected override void _resetAction()
    {
        controller.animatorSetBool("jump", false);
    }
}
