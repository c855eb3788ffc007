/// <summary>
/// Makes every eaten item count as bad: the eating check is forced to Bad, and the eat handler
/// replaces the outcome with the result of eatHealing.
/// </summary>
public class BadDigestionScript : PerkScript {

	void Start () {
		playerController.onEating += allFoodIsBad;
		playerController.eatActionHandler.onEatingCheck += allFoodHurts;
	}

	void allFoodHurts (EatableBehaviour eb, ref CharacterActionEat.EatingCheckResult result) {
		result = CharacterActionEat.EatingCheckResult.Bad;
	}

	void allFoodIsBad (EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome) {
		// Passes positive feeding points when the food's element is harmful to eat and negated
		// feeding points when it is not.
		if (characterController.damageReceiver.isElementEatingHarmful(eb.element)) {
			outcome = dr.eatHealing(eb.feedingPoints, eb.element, eb.perks);
		} else {
			outcome = dr.eatHealing(-eb.feedingPoints, eb.element, eb.perks);
		}
	}

	void OnDestroy() {
		playerController.onEating -= allFoodIsBad;
		playerController.eatActionHandler.onEatingCheck -= allFoodHurts;
	}

}
