/*
 * Shows tooltips in the inventory's stat inspector when a stat element is hovered or marked.
 * onHover and onMarked act only on GameObjects whose name is a key of statsTooltips, and then call
 * selected. selected passes the catalog title for that name, plus a body built by extractInfo.
 * extractInfo loads the catalog template "tooltip_" plus the stat name and gets a new calculation
 * from getTooltip, bound to the panel's owner controller. The calculation reads the stat from that
 * controller's StatsTier0 data, and the formatted number replaces the [#] placeholder. Stats
 * without a calculation get the catalog text unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Overrides the marker-panel hooks so that stat elements open a text tooltip instead of moving a
/// selection marker.
/// </summary>
public class SCMStatsTooltipPanel : SCMInventoryMarkerPanel
{
    /// <summary>
    /// Formatting record for one stat. It holds an optional delegate that yields the number to
    /// show, whether to round that number to a whole number, and the format string for the
    /// unrounded case. A record with no delegate leaves the catalog text as it is.
    /// </summary>
    private class TORLETRAStatTooltip{
        /// <summary>
        /// Takes no arguments, so each delegate must capture the controller it reads from; the
        /// delegates built in getTooltip capture ownerController.
        /// </summary>
        public delegate float TooltipValueCalculation();

        /// <summary>
        /// Integer rounds with Mathf.RoundToInt and ignores floatFormat; Float formats the value
        /// with floatFormat.
        /// </summary>
        public enum OutType{Float, Integer}
        public OutType outType = OutType.Float;
        public TooltipValueCalculation tooltipValueCalculation;
        /// <summary>
        /// Custom numeric format used only for OutType.Float. "0.00" shows 3.456 as 3.46 and 3 as
        /// 3.00, and entries set to "0.0" keep one decimal. The decimal separator follows the
        /// current culture.
        /// </summary>
        public string floatFormat = "0.00";


        /// <summary>
        /// Builds the body text for one stat. It creates a new tooltip through getTooltip on every
        /// call, so the delegate reads from the ownerController passed in here.
        /// </summary>
        public static string extractInfo(string statName, PlayerController ownerController){
            var tooltip = getTooltip(statName, ownerController);

            // The key is "tooltip_" followed by the stat name, for example "tooltip_fireArmor".
            // The text it returns is the template, and [#] in it marks where the number goes.
            string reconstructed = CatalogManager.Self["tooltip_" + statName];

            // Without a delegate, as for maxHP or bodyDamage, which fall to getTooltip's default,
            // the template is returned with any [#] still in place.
            if(tooltip.tooltipValueCalculation != null){
                // The delegate runs once here on each call, so the number reflects the stat at the
                // moment of the hover or mark.
                float value = tooltip.tooltipValueCalculation ();

                if(tooltip.outType == OutType.Integer){
                    // "[#]%" is replaced before "[#]" so the percent sign ends up inside the
                    // [FFB400] … [-] markup. In the other order, the [#] inside "[#]%" would be
                    // consumed first and the % would be left outside. Example: value 12.6 and the
                    // text "Hits [#]% more" give "Hits [FFB400]13%[-] more".
                    reconstructed = reconstructed.Replace("[#]%", "[FFB400]" + Mathf.RoundToInt(value) + "%[-]");
                    reconstructed = reconstructed.Replace("[#]", "[FFB400]" + Mathf.RoundToInt(value) + "[-]");
                }else{
                    // Same two-step replacement using the float format. throwRangeBonus 250
                    // becomes 2.5, which "0.00" renders as "[FFB400]2.50[-]".
                    reconstructed = reconstructed.Replace("[#]%", "[FFB400]" + value.ToString(tooltip.floatFormat) + "%[-]");
                    reconstructed = reconstructed.Replace("[#]", "[FFB400]" + value.ToString(tooltip.floatFormat) + "[-]");
                }
            }

            return reconstructed;
        }
    }

    /// <summary>
    /// The keys decide which GameObject names onMarked and onHover react to, so a stat element
    /// whose name is missing here opens no tooltip. Lookups use the default comparer, so they are
    /// case-sensitive and must match the whole name.
    /// </summary>
    private static Dictionary<string, TORLETRAStatTooltip> statsTooltips = new Dictionary<string, TORLETRAStatTooltip>(){
        {"maxHP", new TORLETRAStatTooltip()},
        {"maxMana", new TORLETRAStatTooltip()},
        {"combatPower", new TORLETRAStatTooltip()},
        {"tacticalPower", new TORLETRAStatTooltip()},
        {"magicPower", new TORLETRAStatTooltip()},
        {"skillPower", new TORLETRAStatTooltip()},
        {"rainbowArmor", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["rainbowArmor"].asFloat);})}},
        {"physicalArmor", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["physicalArmor"].asFloat);})}},
        {"fireArmor", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["fireArmor"].asFloat);})}},
        {"iceArmor", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["iceArmor"].asFloat);})}},
        {"poisonArmor", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["poisonArmor"].asFloat);})}},
        {"energyArmor", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["energyArmor"].asFloat);})}},
        {"throwPower", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["throwPower"].asFloat;})}},
        {"throwRangeBonus", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["throwRangeBonus"].asFloat / 100;})}},
        {"critical", new TORLETRAStatTooltip(){floatFormat = "0.0", tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["critical"].asFloat / 10;})}},
        {"dodgeChance", new TORLETRAStatTooltip(){floatFormat = "0.0", tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["dodgeChance"].asFloat / 10;})}},
        {"accuracy", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["accuracy"].asFloat;})}},
        {"crosshairPrecision", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["crosshairPrecision"].asFloat;})}},
        {"totalRecovery", new TORLETRAStatTooltip()},
        {"detectHidden", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["detectHidden"].asFloat / 100;})}},
        {"resourceDrop", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["resourceDrop"].asFloat;})}},
        {"bodyDamage", new TORLETRAStatTooltip()},
        {"aggroModifier", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["aggroModifier"].asFloat;})}},
        {"incomingHealing", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["incomingHealing"].asFloat;})}},
        {"brutality", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["brutality"].asFloat;})}},
        {"movementSpeed", new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["movementSpeed"].asFloat / 100;})}},
        {"cooldownReduction", new TORLETRAStatTooltip(){floatFormat = "0.0", tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["cooldownReduction"].asFloat / 10;})}},
        {"manaRegenPerMinute", new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return PlayerController.currentlyOpenInterface.ownerPlayerController.connector["StatsTier0"]["manaRegenPerMinute"].asFloat;})}},
    };

    static TORLETRAStatTooltip.TooltipValueCalculation physicalArmorValue;
    static TORLETRAStatTooltip.TooltipValueCalculation fireArmorValue;
    static TORLETRAStatTooltip.TooltipValueCalculation iceArmorValue;
    static TORLETRAStatTooltip.TooltipValueCalculation poisonArmorValue;
    static TORLETRAStatTooltip.TooltipValueCalculation energyArmorValue;
    static TORLETRAStatTooltip.TooltipValueCalculation rainbowArmorValue;
    static TORLETRAStatTooltip.TooltipValueCalculation throwDistanceValue;
    static TORLETRAStatTooltip.TooltipValueCalculation throwRangeBonusValue;
    static TORLETRAStatTooltip.TooltipValueCalculation criticalValue;
    static TORLETRAStatTooltip.TooltipValueCalculation dodgeChanceValue;
    static TORLETRAStatTooltip.TooltipValueCalculation accuracyValue;
    static TORLETRAStatTooltip.TooltipValueCalculation precisionValue;
    static TORLETRAStatTooltip.TooltipValueCalculation totalRecoveryValue;
    static TORLETRAStatTooltip.TooltipValueCalculation detectHiddenValue;
    static TORLETRAStatTooltip.TooltipValueCalculation resourceDropValue;
    static TORLETRAStatTooltip.TooltipValueCalculation aggroModifierValue;
    static TORLETRAStatTooltip.TooltipValueCalculation incomingHealingValue;
    static TORLETRAStatTooltip.TooltipValueCalculation brutalityValue;
    static TORLETRAStatTooltip.TooltipValueCalculation movementSpeedValue;
    static TORLETRAStatTooltip.TooltipValueCalculation cooldownReductionValue;
    static Dictionary<string, int> statFlags;

    protected override void onMarked(GameObject go)
    {
        // go.name must equal a key exactly. Renaming either the scene object or the key makes this
        // return quietly, with no tooltip.
        if(go == null || !statsTooltips.ContainsKey(go.name)){
            return;
        }

        selected(go.name);
    }

    /// <summary>
    /// Hovering takes the same path as marking, so both open the same tooltip for a matching stat
    /// element.
    /// </summary>
    protected override void onHover(GameObject go)
    {
        if(go == null || !statsTooltips.ContainsKey(go.name)){
            return;
        }

        selected(go.name);
    }

    public override void updateSelectionMarker(){
        // The marker is made fully transparent, since Color.clear has alpha 0, instead of being
        // moved. No selection marker is visible on this panel.
        moveSrcMarker.color = Color.clear;
    }

    private void selected(string statName){
        // Opens the inspector with the catalog entry for the bare stat name as the first text and
        // the built tooltip body as the second. The body is computed for this panel's
        // ownerPlayerController.
        guiInventory.inspectorGui.toggleStatInspector(true, CatalogManager.Self[statName], TORLETRAStatTooltip.extractInfo(statName, ownerPlayerController));
    }

    /// <summary>
    /// Turns an armor value into a percentage reduction, 100 · (1 − 100 / (100 + armor)). Armor 0
    /// gives 0, 100 gives 50 and 300 gives 75, and the result rises toward 100 without reaching it.
    /// Negative armor gives a negative result, so −50 gives −100. Armor −100 divides a float by
    /// zero, which yields negative infinity rather than an exception.
    /// </summary>
    private static float armorReductionCalc(float armor){
        return (1f - 100f / (100f + armor)) * 100f;
    }

    /// <summary>
    /// Maps a stat name to a new tooltip whose delegate reads that stat from
    /// ownerController.connector["StatsTier0"] when extractInfo invokes it. The switch alone sets
    /// each stat's scaling, rounding and format for the text shown.
    /// </summary>
    private static TORLETRAStatTooltip getTooltip(string statName, PlayerController ownerController){
        switch(statName){
        // Each armor stat goes through armorReductionCalc, so the tooltip shows a reduction
        // percentage, not the raw armor. physicalArmor 100 shows as 50.00.
        case "rainbowArmor":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(ownerController.connector["StatsTier0"]["rainbowArmor"].asFloat);})};
        case "physicalArmor":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(ownerController.connector["StatsTier0"]["physicalArmor"].asFloat);})};
        case "fireArmor":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(ownerController.connector["StatsTier0"]["fireArmor"].asFloat);})};
        case "iceArmor":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(ownerController.connector["StatsTier0"]["iceArmor"].asFloat);})};
        case "poisonArmor":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(ownerController.connector["StatsTier0"]["poisonArmor"].asFloat);})};
        case "energyArmor":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return armorReductionCalc(ownerController.connector["StatsTier0"]["energyArmor"].asFloat);})};
        // Integer stats show the raw value rounded to a whole number; throwPower 41.7 shows as 42.
        case "throwPower":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["throwPower"].asFloat;})};
        // Divided by 100 and shown with the default "0.00"; 250 shows as 2.50. detectHidden and
        // movementSpeed use the same scaling.
        case "throwRangeBonus":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["throwRangeBonus"].asFloat / 100;})};
        // Divided by 10 and shown with "0.0"; critical 125 shows as 12.5. dodgeChance and
        // cooldownReduction follow the same rule.
        case "critical":
            return new TORLETRAStatTooltip(){floatFormat = "0.0", tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["critical"].asFloat / 10;})};
        case "dodgeChance":
            return new TORLETRAStatTooltip(){floatFormat = "0.0", tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["dodgeChance"].asFloat / 10;})};
        case "accuracy":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["accuracy"].asFloat;})};
        case "crosshairPrecision":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["crosshairPrecision"].asFloat;})};
        case "detectHidden":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["detectHidden"].asFloat / 100;})};
        case "resourceDrop":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["resourceDrop"].asFloat;})};
        case "aggroModifier":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["aggroModifier"].asFloat;})};
        case "incomingHealing":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["incomingHealing"].asFloat;})};
        case "brutality":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["brutality"].asFloat;})};
        case "movementSpeed":
            return new TORLETRAStatTooltip(){tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["movementSpeed"].asFloat / 100;})};
        case "cooldownReduction":
            return new TORLETRAStatTooltip(){floatFormat = "0.0", tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["cooldownReduction"].asFloat / 10;})};
        // Rounded to a whole number like the other Integer stats; 59.5 rounds to 60.
        case "manaRegenPerMinute":
            return new TORLETRAStatTooltip(){outType = TORLETRAStatTooltip.OutType.Integer, tooltipValueCalculation = new TORLETRAStatTooltip.TooltipValueCalculation(() => {return ownerController.connector["StatsTier0"]["manaRegenPerMinute"].asFloat;})};
        // Any other name, including maxHP, maxMana, combatPower, totalRecovery and bodyDamage,
        // gets a tooltip with no delegate. extractInfo then returns the catalog template
        // untouched.
        default:
            return new TORLETRAStatTooltip();
       }
    }
}
