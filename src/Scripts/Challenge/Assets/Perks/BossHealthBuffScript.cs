/// <summary>
/// In Belsalor games, sets the bossHealthBuff perk's max HP multiplier from the difficulty level,
/// recalculates perks, and then fills current HP to the new maximum.
/// </summary>
public class BossHealthBuffScript : PerkScript {

	private float perPlayerHpIncrease = 0.08f;

	void Start () {
		if (BelsalorGameplay.Self == null) { return; }
		Perk perk = characterController.connector.gameUnit.getPerk("bossHealthBuff");
		perk.perkSourceRpgUnit = characterController.connector.gameUnit.rpgUnit;
		// Each difficulty level adds 8 percent; for example, level 3 gives 1 + 3*0.08 = 1.24 times
		// max HP.
		perk.hijackStatFloatValue(StatType.multiply, "StatsTier0.maxHP", 1f + BelsalorGameplay.getCurrentFullDifficultyLevel() * perPlayerHpIncrease, false);
		characterController.connector.gameUnit.rpgUnit.recalcPerks(true);
		// Written after recalcPerks so that maxHealthPoints already holds the buffed value.
		characterController.connector.gameUnit.rpgUnit.objectStats["Cumulative"]["currentHP"].asInt = UnityEngine.Mathf.RoundToInt(characterController.maxHealthPoints);
	}

}
