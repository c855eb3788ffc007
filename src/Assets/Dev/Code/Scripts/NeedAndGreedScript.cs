/*
 * Holds the needAndGreedActive perk on the unit while the super action is active or its animation
 * state is busy, and removes it once both end.
 */
using UnityEngine;

public class NeedAndGreedScript : PerkScript
{
    private bool perkActive;

    void Update()
    {
        if (playerController.superActionHandler.actionIsActive || playerController.superActionHandler.animStateBusy)
        {
            // The flag limits adding and removing to once per transition, not once per frame.
            if (!perkActive)
            {
                perkActive = true;
                playerController.connector.gameUnit.addPerk("needAndGreedActive", playerController.connector.gameUnit);
            }
        }
        else if (perkActive)
        {
            perkActive = false;
            playerController.connector.gameUnit.removePerk("needAndGreedActive", false);
        }
    }
}
