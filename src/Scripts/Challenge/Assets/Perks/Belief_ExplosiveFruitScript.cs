/// <summary>
/// Turns fruit into ice explosives and lets the player eat them. Picking up a fruit-tagged item
/// rewrites its Fixed stats to a Medium ice explosion with stunPower 101, then recalculates its
/// perks. When fruit is eaten, the eating check becomes Good unless plant is harmful to eat. The
/// eat handler then heals by the plant amount, negated when plant is harmful, and sets the outcome
/// to Absorbed.
/// </summary>
public class Belief_ExplosiveFruitScript : PerkScript {

	void Start () {
		playerController.onPickedItem += setFruitToExplosive;
		playerController.onEating += allowExplosiveFruitEating;
		playerController.eatActionHandler.onEatingCheck += setExplosiveFruitEatingToGood;
	}

	void setExplosiveFruitEatingToGood (EatableBehaviour eb, ref CharacterActionEat.EatingCheckResult result) {
		GameUnit fruitUnit = eb.connector.gameUnit;
		// When plant is harmful to eat, the result keeps whatever value it already had.
		if (fruitUnit.isTagged("fruit") && !characterController.damageReceiver.isElementEatingHarmful("plant")) {
			result = CharacterActionEat.EatingCheckResult.Good;
		}
	}

	void setFruitToExplosive (ObjectController item) {
		GameUnit fruitUnit = item.connector.gameUnit;
		if (fruitUnit.isTagged("fruit")) {
			fruitUnit.rpgUnit.objectStats["Fixed"]["AreaOfEffect"].asString = "Medium";
			fruitUnit.rpgUnit.objectStats["Fixed"]["ExplosionType"].asString = "Ice";
			fruitUnit.rpgUnit.objectStats["Fixed"]["element"].asString = "ice";
			fruitUnit.rpgUnit.objectStats["Fixed"]["stunPower"].asInt = 101;
			// All four rewritten stats are flagged with overwriteDefault before recalcPerks runs,
			// so the recalculation sees the new values together.
			fruitUnit.rpgUnit.objectStats["Fixed"]["AreaOfEffect"].overwriteDefault = true;
			fruitUnit.rpgUnit.objectStats["Fixed"]["ExplosionType"].overwriteDefault = true;
			fruitUnit.rpgUnit.objectStats["Fixed"]["element"].overwriteDefault = true;
			fruitUnit.rpgUnit.objectStats["Fixed"]["stunPower"].overwriteDefault = true;
			// Runs once, after all eight stat writes.
			fruitUnit.rpgUnit.recalcPerks(true);
		}
	}

	void allowExplosiveFruitEating (EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome) {
		if (eb.connector.gameUnit.isTagged("fruit")) {
			if (characterController.damageReceiver.isElementEatingHarmful("plant")) {
				dr.eatHealing(-eb.feedingPoints, "plant", eb.perks);
			} else {
				dr.eatHealing(eb.feedingPoints, "plant", eb.perks);
			}
			// Absorbed is set even when the plant amount was negated, and the value eatHealing
			// returns is discarded.
			outcome = DamageOutcome.Absorbed;
		}
	}

	void OnDestroy() {
		playerController.onPickedItem -= setFruitToExplosive;
		playerController.onEating -= allowExplosiveFruitEating;
		playerController.eatActionHandler.onEatingCheck -= setExplosiveFruitEatingToGood;
	}

}
