/// <summary>
/// Applies onMissAccuracy_belief to this character each time one of its hits on a target comes out
/// Dodged.
/// </summary>
public class Belief_AccuracyOnMissScript : PerkScript {

	void Start () {
		characterController.onHittingTarget += giveBoost;
	}

	void giveBoost (CharacterController target, ref DamageOutcome outcome, DamageDealerTypes damageType) {
		if (outcome == DamageOutcome.Dodged) {
			characterController.applyPerk("onMissAccuracy_belief", characterController, true);
		}
	}

	void OnDestroy () {
		characterController.onHittingTarget -= giveBoost;
	}

}
