/// <summary>
/// Lets the player eat any eatable whose name contains giantAtom. Its eating check is forced to
/// Good, and eating it applies plutoniumLavaWalking and sets the outcome to Absorbed; other items
/// pass through untouched.
/// </summary>
public class Belief_PlutoniumWalkOnLavaScript : PerkScript {

	void Start () {
		playerController.onEating += plutoniumLavaWalking;
		playerController.eatActionHandler.onEatingCheck += setPlutoniumEatingToGood;
	}

	void setPlutoniumEatingToGood (EatableBehaviour eb, ref CharacterActionEat.EatingCheckResult result) {
		if (eb.name.Contains("giantAtom")) {
			result = CharacterActionEat.EatingCheckResult.Good;
		}
	}

	void plutoniumLavaWalking (EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome) {
		if (eb.name.Contains("giantAtom")) {
			characterController.applyPerk("plutoniumLavaWalking", characterController, true);
			outcome = DamageOutcome.Absorbed;
		}
	}

	void OnDestroy () {
		playerController.onEating -= plutoniumLavaWalking;
		playerController.eatActionHandler.onEatingCheck -= setPlutoniumEatingToGood;
	}

}
