/*
 * When the player eats something whose name contains superCharger, bursts a slime explosion that
 * carries jellySlow to opposite-tagged units, then drops a PescemanFriend1 unit beside the player,
 * allies it with the player and rewrites its stats from the player's skill power.
 */
using UnityEngine;

public class FishyScript : PerkScript
{
    void Start()
    {
        playerController.onEating += fishyStuff;
    }

    private void fishyStuff(EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome)
    {
        if (eb.name.Contains("superCharger"))
        {
            ExplosionBehaviour ebb = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Explosion", transform.position, Quaternion.identity).gameObject.GetComponent<ExplosionBehaviour>();
            // Zero damage and zero power: the explosion only spreads the jellySlow perk to units
            // tagged opposite to the player.
            ebb.setupExplosionParameters(0, 0, "jellySlow", ExplosionBehaviour.AreaOfEffect.Medium, ExplosionBehaviour.ExplosionType.Slime, "slime", characterController, DamageDealer.friendOrFoeTagTranslator(characterController.connector.gameUnit, "OPPOSITE"));
            
            var friendName = "PescemanFriend1";
            // Only the first returned unit is used.
            GameUnit newUnit = LootSystem.rollAndDropLoot(friendName, characterController.transform.position, characterController, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset, 1, -1)[0];
            // The 2D offset maps x to x and y to z, so the friend stays at the player's height.
            Vector2 offset = UtilityMethods.getPointInsideThorus2D(0f, 1.2f);
            newUnit.gameObject.transform.position = characterController.transform.position + new Vector3(offset.x, 0, offset.y);
            var characterPrefab = newUnit.gameObject.GetComponent<CharacterPrefab>();

            // Tags the friend SAME as the player and makes the player its owner, so both share a
            // side.
            DamageDealer.friendOrFoeTagSet(characterController.connector.gameUnit, newUnit, "SAME", null);
            characterPrefab.owner = characterController;
            {
                newUnit.rpgUnit.objectStats["Fixed"]["aggroResetTime"].asFloat = 3.0f;
                // Stats follow skill power: at 20, enemyPower is 20, maxHP 40, dodgeChance 2 and
                // accuracy 4.
                newUnit.rpgUnit.objectStats["StatsTier0"]["enemyPower"].asFloat = characterController.skillPower * 1f;
                newUnit.rpgUnit.objectStats["StatsTier0"]["maxHP"].asFloat = characterController.skillPower * 2f;
                newUnit.rpgUnit.objectStats["StatsTier0"]["dodgeChance"].asFloat = characterController.skillPower * 0.1f;
                newUnit.rpgUnit.objectStats["StatsTier0"]["accuracy"].asFloat = characterController.skillPower * 0.2f;

                // Each written stat is flagged overwriteDefault, and recalcPerks then rebuilds the
                // unit with them.
                newUnit.rpgUnit.objectStats["Fixed"]["aggroResetTime"].overwriteDefault = true;
                newUnit.rpgUnit.objectStats["StatsTier0"]["enemyPower"].overwriteDefault = true;
                newUnit.rpgUnit.objectStats["StatsTier0"]["maxHP"].overwriteDefault = true;
                newUnit.rpgUnit.objectStats["StatsTier0"]["dodgeChance"].overwriteDefault = true;
                newUnit.rpgUnit.objectStats["StatsTier0"]["accuracy"].overwriteDefault = true;
            
                newUnit.rpgUnit.recalcPerks(true);
            }
        }
    }
    
    void OnDestroy()
    {
        playerController.onEating -= fishyStuff;
    }
}
