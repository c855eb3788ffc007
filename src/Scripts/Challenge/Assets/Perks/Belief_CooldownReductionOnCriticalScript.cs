/// <summary>
/// Applies onCriticalCdReduction_belief to this character when one of its hits ends as CriticalHit
/// or CriticalKilled; other outcomes, including Dodged, do nothing.
/// </summary>
public class Belief_CooldownReductionOnCriticalScript : PerkScript {

	void Start () {
		characterController.onHittingTarget += giveBoost;
	}

	void giveBoost (CharacterController target, ref DamageOutcome outcome, DamageDealerTypes damageType) {
		if (outcome == DamageOutcome.CriticalHit || outcome == DamageOutcome.CriticalKilled) {
			characterController.applyPerk("onCriticalCdReduction_belief", characterController, true);
		}
	}

	void OnDestroy () {
		characterController.onHittingTarget -= giveBoost;
	}

}
