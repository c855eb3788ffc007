/*
 * Grants a timed buff that raises rainbow armor and adds a healing-over-time script while a yellow
 * aura is shown. _startAction applies the "yogurtSuper" perk for duration + 0.1 s and finishes at
 * once, but it leaves actionIsActive set. A static CustomTimedDotScript and an onPerkRemoved
 * subscription are created only when none exists. When the "yogurtSuper" perk is removed,
 * resetActionByPerk removes the healing script, clears the static, hides the aura and marks the
 * action inactive.
 */
using UnityEngine;

public class PlayerActionYogurtSuper : CharacterController.Action {
    int duration = 5;
    protected override int actionManaCost {
        get { return 30; }
    }

    /// <summary>
    /// Shared by all instances; while it is non-null, a new cast reapplies the perk but adds no
    /// second healing script or subscription.
    /// </summary>
    static CustomTimedDotScript yogurtHealing = null;

    /// <summary>
    /// Ten percent of skill power per tick: skill power 100 gives 10, negated before being passed
    /// to the DoT.
    /// </summary>
    int dotHealingPerTick {
        get {
            return Mathf.RoundToInt(0.1f * controller.skillPower);
        }
    }
    /// <summary>
    /// Half of skill power: skill power 100 adds 50 rainbow armor.
    /// </summary>
    int rainbowArmorBoost {
        get {
            return Mathf.RoundToInt(0.5f * controller.skillPower);
        }
    }

    public override string getComputedDescription() {
        string result = base.getComputedDescription();
        result = result.Replace("[1]", "[EC008C]" + duration + "[-]");
        result = result.Replace("[2]", "[FFB400]" + dotHealingPerTick + "[-]");
        result = result.Replace("[3]", "[FFB400]" + rainbowArmorBoost + "[-]");
        return result;
    }

    protected override void _startAction() {
        playerController.myTalkBalloon = TalkBalloonBehaviour.create(
            CatalogManager.Self["YOGURT_SUPER"],
            playerController.characterPrefab.flyingNumbers,
            playerController
            );

        Perk yogurtPerk = controller.applyPerk("yogurtSuper", controller, false);
        // The perk and the DoT use the same 5.1 s length, so armor and healing run out together.
        yogurtPerk.perkDuration = duration + 0.1f;
        yogurtPerk.hijackStatFloatValue(StatType.add, "StatsTier0.rainbowArmor", rainbowArmorBoost, false);

        if (yogurtHealing == null) {
            yogurtHealing = controller.addPerkScript("CustomTimedDot", controller) as CustomTimedDotScript;
            yogurtHealing.setCustomDotValues(-dotHealingPerTick, "true", duration + 0.1f, GenericTickingScript.TickApplicationMode.Absolute, 1.0f, 0);

            // Subscribed only alongside creating the script, so the handler is registered once per
            // active buff.
            controller.connector.gameUnit.rpgUnit.onPerkRemoved += resetActionByPerk;
        }

        controller.characterPrefab.yellowSpikedAura.SetActive(true);

        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir",
                                        controller.transform.position + new Vector3(0, .1f, 0),
                                        Quaternion.Euler(90.0f, 0.0f, Random.Range(0, 360)),
                                        null).GetComponent<ExplosionAreaTween>().setRadius(1.0f);

        animStateBusy = false;
        finishAction(true);
    }


    /// <summary>
    /// Removing the perk by name, the same name resetActionByPerk filters on.
    /// </summary>
    protected override void _resetAction() {
        controller.removePerk("yogurtSuper", controller, false);
    }

    void resetActionByPerk(string perkName) {
        // onPerkRemoved fires for every perk, so other names are ignored.
        if (perkName != "yogurtSuper") return;

        controller.removePerkScript(yogurtHealing);
        yogurtHealing = null;
        actionIsActive = false;

        // Unsubscribing here lets the next cast subscribe again without stacking handlers.
        controller.connector.gameUnit.rpgUnit.onPerkRemoved -= resetActionByPerk;
        controller.characterPrefab.yellowSpikedAura.SetActive(false);
    }
}
