/*
 * Each full damage effect the character takes may drop a dawCandy loot at its position; subscribed
 * on start, removed on destroy.
 */
using UnityEngine;

public class FullOfCandyScript : PerkScript {
    int rollChance = 7; //0~99
// Use this for initialization
    void Start()
    {
        characterController.damageReceiver.onFullDamageEffect += dropCandy;
    }

    private void dropCandy(int damage, float stopTimeInflicted, CharacterController trueDealer, bool isCriticalHit)
    {
        // Range(0, 100) yields 0–99, so values 0–6 pass: a 7% chance.
        if (UnityEngine.Random.Range(0, 100) < rollChance)
            LootSystem.rollAndDropLoot("dawCandy", characterController.transform.position, characterController, string.Empty, 1, -1);
    }

    void OnDestroy()
    {
        characterController.damageReceiver.onFullDamageEffect -= dropCandy;
    }
}
