/*
 * Starts a meteor rain on the caster through a MeteorRain perk script. It sends 12 brown meteors
 * at the opposing side with damage scaled by skill power and a stun of 21. Each meteor drops the
 * "walnut1" loot table when it is destroyed. The action ends as soon as the rain is set up.
 */
using UnityEngine;

public class PlayerActionSioSuper : CharacterActionAnimated {

    /// <summary>
    /// Static, so every instance shares it, and each activation overwrites it with the script it
    /// just added.
    /// </summary>
    static MeteorRainScript sioNutsRain = null;

    int meteorNumber = 12;

    protected override int actionManaCost {
        get { return 50; }
    }

    /// <summary>
    /// Thirty-five percent of skill power: skill power 100 gives 35.
    /// </summary>
    int meteorDamage {
        get {
            return Mathf.RoundToInt(controller.skillPower * 0.35f);
        }
    }

    public override string getComputedDescription() {
        string result = base.getComputedDescription();
        result = result.Replace("[1]", "[EC008C]" + meteorNumber + "[-]");
        result = result.Replace("[2]", "[FFB400]" + meteorDamage + "[-]");
        return result;
    }

    protected override void _animatedActionActivation() {
        playerController.myTalkBalloon = TalkBalloonBehaviour.create(
            CatalogManager.Self["SIO_SUPER"],
            playerController.characterPrefab.flyingNumbers,
            playerController
            );

        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir",
                                        controller.transform.position + new Vector3(0, .1f, 0),
                                        Quaternion.Euler(90.0f, 0.0f, Random.Range(0, 360)),
                                        null).GetComponent<ExplosionAreaTween>().setRadius(1.0f);

        // The added script must be a MeteorRainScript, because the setup lines below dereference
        // the cast result.
        sioNutsRain = controller.addPerkScript("MeteorRain", controller) as MeteorRainScript;
        sioNutsRain.meteorBulletName = "FallingBrownMeteorBullet";
        sioNutsRain.hittableTags = DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit, "OPPOSITE");
        sioNutsRain.meteorDamage = meteorDamage;
        sioNutsRain.meteorStun = 21;
        sioNutsRain.meteorNumber = meteorNumber;
        // Assigned with = rather than +=, so this callback is the only one on the new script.
        sioNutsRain.onMeteorSpawned = delegate (DroppedBulletBehaviour bullet) {
            string lootTable = "walnut1";
            bullet.onDeathLootTable = lootTable;
        };

        animStateBusy = false;
        actionIsActive = false;
    }
}
