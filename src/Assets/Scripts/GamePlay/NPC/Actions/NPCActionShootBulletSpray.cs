/*
 * Fires sequenceWaves waves of forward bullets, one wave every sequenceInterval, where each wave
 * has its own direction array and each bullet its own range. Each wave plays one sound, taken from
 * its first bullet or defaulting to bulletShootSmall. The action succeeds once the wave counter
 * reaches sequenceWaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCActionShootBulletSpray : CharacterActionWarned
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
    public CharacterController.Action.OnActionEvent onActionProceeding;
    public float sequenceInterval;
    public int sequenceWaves;
    /// <summary>
    /// Indexed [wave][bullet] in step with wavesDirections, and read only when bulletPathDistance
    /// is zero or more.
    /// </summary>
    public float[][] bulletPathDistances;
    public Vector3[][] wavesDirections;

    float lastShotTime;
    int currentBulletWave;

    protected override void _startWarnedAction()
    {
        currentBulletWave = 0;
    }

    protected override void _handleWarnedAction()
    {
        // lastShotTime carries over between runs. For example, with interval 0.2 and 3 waves,
        // waves fire about 0.2 s apart and the action ends on the frame the third fires.
        if (EvilTimer.time(0) > lastShotTime + sequenceInterval)
        {
            lastShotTime = EvilTimer.time(0);
            string sfx = null;
            if (wavesDirections != null)
            {
                for (int i = 0; i < wavesDirections[currentBulletWave].Length; i++) {
                    // Bullets here get no hit tags, and the loot table is assigned as given with
                    // no preset fallback, unlike the shared shootBullets path.
                    ForwardBulletBehaviour bullet = ForwardBulletBehaviour.create(bulletName, controller, controller.characterPrefab.bulletFirePoint.position, wavesDirections[currentBulletWave][i], impactPower, stunPower, onHitPerks, 0, null, 0f);
                    if (bulletPathDistance >= 0)
                    {
                        bullet.overridableRange = bulletPathDistances[currentBulletWave][i];
                    }
                    bullet.onDeathLootTable = onBulletDeathLootTable;
                    if (!addChildrenToGroup.IsNullOrEmpty())
                    {
                        bullet.onBulletSpawn += delegate (List<GameUnit> spawnList) {
                            foreach (GameUnit entity in spawnList)
                            {
                                npcController.targetingBehaviour.addCountedChild(entity.gameObject.GetComponent<ObjectController>(), addChildrenToGroup);
                            }
                        };
                    }
                    if (i == 0)
                    {
                        sfx = bullet.auxiliarySfx;
                    }
                }
                if (!sfx.IsNullOrEmpty())
                {
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", sfx, controller.transform, EvilAudioManager.LoopType.NoLoop);
                }
                else
                {
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "bulletShootSmall", controller.transform, EvilAudioManager.LoopType.NoLoop);
                }
                currentBulletWave++;
            }
        }
        if (currentBulletWave == sequenceWaves)
        {
            finishAction(true);
        }
    }
}
