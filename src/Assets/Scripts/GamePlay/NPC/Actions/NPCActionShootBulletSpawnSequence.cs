/*
 * Fires bullets in successive waves, one wave per sequenceInterval, each with its own direction
 * set and its own on-death loot table. Wave i uses directions[i] and spawnSequence[i], so
 * directions needs at least spawnSequence.Count entries. The action succeeds on the frame the last
 * entry fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCActionShootBulletSpawnSequence : CharacterActionAnimated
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
    public Vector3[][] directions;
    public CharacterController.Action.OnActionEvent onActionProceeding;
    public float sequenceInterval;

    public List<string> spawnSequence = new List<string>();

    int currentBulletWave;
    float lastShotTime;

    protected override void _startWarnedAction()
    {
        currentBulletWave = 0;
    }

    protected override void _handleWarnedAction()
    {
        if (!controller.characterPrefab.immovable)
        {
            Vector3 dir = npcController.target.getDirection(0, true);
            controller.setLookDirection(dir.x);
        }

        // lastShotTime is not cleared at start, so the first wave fires once sequenceInterval has
        // passed since the previous shot of any earlier run, or at once on first use.
        if (EvilTimer.time(0) > lastShotTime + sequenceInterval)
        {
            lastShotTime = EvilTimer.time(0);
            NPCActionShootBullet.shootBullets(directions[currentBulletWave], bulletName, npcController, impactPower, stunPower, onHitPerks, hitTags, bulletPathDistance, spawnSequence[currentBulletWave], addChildrenToGroup);
            currentBulletWave++;
        }
        if (currentBulletWave == spawnSequence.Count)
        {
            finishAction(true);
        }
    }
}
