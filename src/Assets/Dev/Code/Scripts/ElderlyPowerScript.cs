/*
 * When the player eats something whose name contains superCharger, shows the elderlyPowerBoost
 * balloon and applies that perk; subscribed on start, unsubscribed on destroy.
 */
using UnityEngine;

public class ElderlyPowerScript : PerkScript
{
    void Start()
    {
        playerController.onEating += elderlyPowerBoost;
    }

    private void elderlyPowerBoost(EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome)
    {

        // Substring match on the object name, so suffixed instance names still count.
        if (eb.name.Contains("superCharger"))
        {
            characterController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["elderlyPowerBoost"], characterController.characterPrefab.flyingNumbers, characterController, 2.0f);
            characterController.applyPerk("elderlyPowerBoost", characterController, true);
        }

    }

    void OnDestroy()
    {
        playerController.onEating -= elderlyPowerBoost;
    }
}
