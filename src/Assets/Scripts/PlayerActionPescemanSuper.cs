/*
 * Summons allied fish units by firing harmless spawn bullets in random horizontal directions. Each
 * bullet drops the "PescemanFriend1" loot table on death. A handler on each bullet then joins the
 * spawned units to the caster's side, makes the caster their owner and overwrites their stats from
 * skill power. The action itself ends straight after firing, and the units appear later through
 * the handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerActionPescemanSuper : CharacterActionAnimated {

    /// <summary>
    /// Bullets fired per cast; each can produce its own group of units.
    /// </summary>
    int numberOfBullets = 2;
    protected override int actionManaCost {
        get { return 40; }
    }

    /// <summary>
    /// Max HP of a summoned unit, equal to skill power.
    /// </summary>
    int npcLife {
        get {
            return controller.skillPower;
        }
    }

    int npcEnemyPower {
        get {
            return controller.skillPower;
        }
    }

    /// <summary>
    /// Ten percent of skill power: skill power 200 gives 20.
    /// </summary>
    int npcDodge {
        get {
            return Mathf.RoundToInt(controller.skillPower * 0.1f);
        }
    }

    /// <summary>
    /// Twenty percent of skill power: skill power 200 gives 40.
    /// </summary>
    int npcAccuracy {
        get {
            return Mathf.RoundToInt(controller.skillPower * 0.2f);
        }
    }

    /// <summary>
    /// Dodge and accuracy are not placed in the description, only the bullet count, life and power.
    /// </summary>
    public override string getComputedDescription() {
        string result = base.getComputedDescription();
        result = result.Replace("[1]", "[EC008C]" + numberOfBullets + "[-]");
        result = result.Replace("[2]", "[FFB400]" + npcLife + "[-]");
        result = result.Replace("[3]", "[FFB400]" + npcEnemyPower + "[-]");
        return result;
    }

    protected override void _animatedActionActivation() {
        playerController.myTalkBalloon = TalkBalloonBehaviour.create(
            CatalogManager.Self["PESCEMAN_SUPER"],
            playerController.characterPrefab.flyingNumbers,
            playerController
            );

        for (int i = 0; i < numberOfBullets; i++) {
            // A random direction in the XZ square, normalized so every bullet starts with unit
            // length regardless of angle.
            Vector3 direction = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f)).normalized;

            // Damage 0 and the hittable tag "NONE" keep these bullets from hurting anything on
            // their way.
            BulletBehaviour bullet = ForwardBulletBehaviour.create("AlienSpawnBullet",
                                                                   controller,
                                                                   controller.characterPrefab.bulletFirePoint.position,
                                                                   direction,
                                                                   0,
                                                                   101,
                                                                   string.Empty,
                                                                   0.4f,
                                                                   new string[] { "NONE" }
                                                                  );

            bullet.onDeathLootTable = "PescemanFriend1";

            // The stat properties are read inside the handler, so the units get values from the
            // caster's skill power at spawn time, not at cast time.
            bullet.onBulletSpawn += delegate (List<GameUnit> spawnList) {
                if (spawnList.Count > 0) {
                    foreach (GameUnit unit in spawnList) {
                        // Puts each spawned unit on the caster's side so it fights the caster's
                        // enemies.
                        DamageDealer.friendOrFoeTagSet(controller.connector.gameUnit, unit, "SAME");

                        unit.gameObject.GetComponent<CharacterPrefab>().owner = controller;

                        // Aggro resets after 3.
                        unit.rpgUnit.objectStats["Fixed"]["aggroResetTime"].asFloat = 3;//aggro reset time

                        unit.rpgUnit.objectStats["StatsTier0"]["enemyPower"].asFloat = npcEnemyPower;
                        unit.rpgUnit.objectStats["StatsTier0"]["maxHP"].asFloat = npcLife;
                        unit.rpgUnit.objectStats["StatsTier0"]["dodgeChance"].asFloat = npcDodge;
                        unit.rpgUnit.objectStats["StatsTier0"]["accuracy"].asFloat = npcAccuracy;

                        // Each written value is flagged overwriteDefault before recalcPerks so the
                        // recalculation keeps it.
                        unit.rpgUnit.objectStats["Fixed"]["aggroResetTime"].overwriteDefault = true;
                        unit.rpgUnit.objectStats["StatsTier0"]["enemyPower"].overwriteDefault = true;
                        unit.rpgUnit.objectStats["StatsTier0"]["maxHP"].overwriteDefault = true;
                        unit.rpgUnit.objectStats["StatsTier0"]["dodgeChance"].overwriteDefault = true;
                        unit.rpgUnit.objectStats["StatsTier0"]["accuracy"].overwriteDefault = true;

                        unit.rpgUnit.recalcPerks(true);

                    }
                }
            };
        }

        // The flags clear right after firing; later spawns do not depend on the action still being
        // active.
        animStateBusy = false;
        actionIsActive = false;
    }
}
