/*
 * Fires a fan of forward bullets from an NPC's fire point, one per direction, and plays a single
 * shooting sound. The animated activation turns the NPC toward its target unless it is immovable,
 * then delegates to the static shootBullets. NPCActionShootBulletSpawnSequence and
 * NPCActionShootInstantBullet reuse shootBullets for bullet setup, loot fallback and sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCActionShootBullet : CharacterActionAnimated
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

    protected override void _animatedActionActivation()
    {
        if (!controller.characterPrefab.immovable)
        {
            Vector3 dir = npcController.target.getDirection(0, true);
            controller.setLookDirection(dir.x);
        }

        shootBullets(directions, bulletName, npcController, impactPower, stunPower, onHitPerks, hitTags, bulletPathDistance, onBulletDeathLootTable, addChildrenToGroup);
    }
    /// <summary>
    /// A null directions array fires nothing and plays no sound, while an empty one fires nothing
    /// but still plays the default sound. A negative bulletRangeOverride keeps each bullet's own
    /// range.
    /// </summary>
    public static void shootBullets(Vector3[] directions, string bulletName, NPCController npcController, 
        int impactPower, 
        int stunPower, 
        string onHitPerks, 
        string[] hitTags,
        float bulletRangeOverride,
        string onBulletDeathLootTable, 
        string addChildrenToGroup)
    {
        if (directions != null)
        {
            string sfx = null;
            for (int i = 0; i < directions.Length; i++)
            {

                ForwardBulletBehaviour bullet = ForwardBulletBehaviour.create(bulletName, npcController, npcController.characterPrefab.bulletFirePoint.position, directions[i], impactPower, stunPower, onHitPerks, 0, hitTags, 0f);
                if (bulletRangeOverride >= 0)
                {
                    bullet.overridableRange = bulletRangeOverride;
                }

                // Falls back to the NPC's bulletDropLootPreset setting. Because the parameter is
                // overwritten, the lookup only runs for the first bullet, and later bullets reuse
                // the value.
                if (onBulletDeathLootTable.IsNullOrEmpty())
                {
                    onBulletDeathLootTable = npcController.connector["Fixed"]["bulletDropLootPreset"].asString;
                }
                bullet.onDeathLootTable = onBulletDeathLootTable;
                if (!addChildrenToGroup.IsNullOrEmpty())
                {
                    // Each unit the bullet spawns is registered with the NPC's targeting behaviour
                    // as a counted child of the named group.
                    bullet.onBulletSpawn += delegate (List<GameUnit> spawnList) {
                        foreach (GameUnit entity in spawnList)
                        {
                            npcController.targetingBehaviour.addCountedChild(entity.gameObject.GetComponent<ObjectController>(), addChildrenToGroup);
                        }
                    };
                }

                // Only the first bullet's auxiliary sound is used for the whole volley; if it has
                // none, bulletShootSmall plays instead.
                if (i == 0)
                {
                    sfx = bullet.auxiliarySfx;
                }
            }

            if (!sfx.IsNullOrEmpty())
            {
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", sfx, npcController.transform, EvilAudioManager.LoopType.NoLoop);
            }
            else
            {
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", "bulletShootSmall", npcController.transform, EvilAudioManager.LoopType.NoLoop);
            }
        }
    }
}
