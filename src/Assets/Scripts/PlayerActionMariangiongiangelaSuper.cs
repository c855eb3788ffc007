/*
 * Grants a spawned food item whose stats scale with skill power. Activation shows a shockwave, a
 * talk balloon and a 3D sound, then rolls the "panettorrondoro1" loot table and scatters the first
 * dropped unit near the caster. It then overrides that unit's impact power and feeding points and
 * recalculates its perks. The action ends as soon as activation runs.
 */
using UnityEngine;

public class PlayerActionMariangiongiangelaSuper : CharacterActionAnimated {
    protected override int actionManaCost {
        get { return 35; }
    }

    // formula for computed values
    int factor {
        get {
            return 500 + controller.skillPower;
        }
    }

    /// <summary>
    /// One plus 100·s/(500+s): skill power 0 gives 1 and skill power 500 gives 51, and it stays
    /// below 101 for any non-negative skill power.
    /// </summary>
    int itemFeedingPoints {
        get {
            return Mathf.RoundToInt(1f + (100f * controller.skillPower / factor));
        } 
    }

    /// <summary>
    /// Same curve scaled by 300: skill power 500 gives round(1 + 150) = 151.
    /// </summary>
    int itemImpactPower {
        get {
            return Mathf.RoundToInt(1f + (300f * controller.skillPower / factor));
        }
    }

    public override string getComputedDescription() {
        string result = base.getComputedDescription();
        result = result.Replace("[1]", "[FFB400]" + itemFeedingPoints + "[-]");
        result = result.Replace("[2]", "[FFB400]" + itemImpactPower + "[-]");
        return result;
    }

    protected override void _animatedActionActivation() {
        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir",
                                        controller.transform.position + new Vector3(0, .1f, 0),
                                        Quaternion.Euler(90.0f, 0.0f, Random.Range(0, 360)),
                                        null).GetComponent<ExplosionAreaTween>().setRadius(1.0f);


        playerController.myTalkBalloon = TalkBalloonBehaviour.create(
            CatalogManager.Self["MARIANGIONGIANGELA_SUPER"],
            playerController.characterPrefab.flyingNumbers,
            playerController
            );

        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "spawnItem", controller.transform);

        // Only the first dropped unit gets the overrides, so the roll must return at least one
        // unit.
        GameUnit spawnedGameUnit = LootSystem.rollAndDropLoot("panettorrondoro1", controller.transform.position, controller)[0];

        // The 2D point's y becomes world z, so the item lands on the ground plane around the
        // caster, lifted 0.5.
        Vector2 point = UtilityMethods.getPointInsideThorus2D(0, 1.2f);
        spawnedGameUnit.gameObject.transform.position = controller.transform.position + new Vector3(point.x, 0.5f, point.y);

        // The values and their overwriteDefault flags are all set before recalcPerks, so the
        // recalculation sees the overridden stats.
        spawnedGameUnit.rpgUnit.objectStats["Fixed"]["impactPower"].asFloat = itemImpactPower;
        spawnedGameUnit.rpgUnit.objectStats["Eat"]["feedingPoints"].asFloat = itemFeedingPoints;
        spawnedGameUnit.rpgUnit.objectStats["Fixed"]["impactPower"].overwriteDefault = true;
        spawnedGameUnit.rpgUnit.objectStats["Eat"]["feedingPoints"].overwriteDefault = true;

        spawnedGameUnit.rpgUnit.recalcPerks(true);

        // Nothing runs after activation, so both flags are cleared here.
        animStateBusy = false;
        actionIsActive = false;
    }
}
