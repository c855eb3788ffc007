/// <summary>
/// Applies onEatHealingBuff_belief to the character whenever the player eats anything, and leaves
/// the eating outcome unchanged.
/// </summary>
public class Belief_HealingBoostOnEatScript : PerkScript {

	void Start () {
		playerController.onEating += healingBuff;
	}

	void healingBuff (EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome) {
		characterController.applyPerk("onEatHealingBuff_belief", characterController, true);
	}

	void OnDestroy () {
		playerController.onEating -= healingBuff;
	}

}
