/*
 * Fires one volley the moment the warned action starts, after facing the target unless the NPC is
 * immovable, and succeeds in the same call. Bullet setup, loot fallback and sound come from
 * NPCActionShootBullet.shootBullets.
 */
using UnityEngine;

public class NPCActionShootInstantBullet : CharacterActionWarned
{
    public string bulletName;
    public int impactPower;
    public int stunPower;
    public int numberOfRandomBulletsToFire;
    public string onHitPerks;
    public float bulletPathDistance;
    public string onBulletDeathLootTable;
    public string[] hitTags;
    public string addChildrenToGroup;
    public Vector3[] directions;

    protected override void _startWarnedAction()
    {
        if (!controller.characterPrefab.immovable)
        {
            Vector3 dir = npcController.target.getDirection(0, true);
            controller.setLookDirection(dir.x);
        }

        NPCActionShootBullet.shootBullets(directions, bulletName, npcController, impactPower, stunPower, onHitPerks, hitTags, bulletPathDistance, onBulletDeathLootTable, addChildrenToGroup);
        finishAction(true);
    }
}
