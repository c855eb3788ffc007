/*
 * Runs one check on start: counts which of the six diet perks the unit holds and, once a third is
 * found, removes all six and shows a burp balloon, then detaches itself.
 */
using UnityEngine;


public class EatingDietEffectScript : PerkScript
{
    static string[] dietPerks = {
            "eatingCulture",
            "eatingFibers",
            "eatingAir",
            "eatingSugar",
            "eatingProteins",
            "eatingVitamins"
        };
    static int maxDietBuffs = 2;

    private static void checkDiet(CharacterController characterController)
    {
        int buffCounter = 0;
        for (int i = 0; i < dietPerks.Length; i++)
        {
            if (characterController.connector.gameUnit.hasPerk(dietPerks[i]))
                buffCounter++;
            // Tested inside the loop, so the purge fires on the third match; holding two diet
            // perks is allowed.
            if (buffCounter > maxDietBuffs)
            {
                for (int j = 0; j < dietPerks.Length; j++)
                    characterController.removePerk(dietPerks[j], characterController, true);
                characterController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["burp"], characterController.characterPrefab.flyingNumbers, characterController, 2.0f);
                break;
            }
        }
    }
    void Start()
    {
        checkDiet(characterController);
        // Detaching right after the check makes it a one-shot per application.
        characterController.removePerkScript(this);
    }
}
