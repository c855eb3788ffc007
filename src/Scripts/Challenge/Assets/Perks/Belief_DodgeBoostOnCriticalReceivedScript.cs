/// <summary>
/// Applies onCriticalReceivedDodge_belief to this character when a full damage effect it receives
/// is flagged critical; non-critical hits are ignored.
/// </summary>
public class Belief_DodgeBoostOnCriticalReceivedScript : PerkScript {

	void Start () {
		characterController.damageReceiver.onFullDamageEffect += giveBoost;
	}

	void giveBoost (int damage, float stopTimeInflicted, CharacterController trueDealer, bool isCriticalHit) {
		if (isCriticalHit) {
			characterController.applyPerk("onCriticalReceivedDodge_belief", characterController, true);
		}
	}

	void OnDestroy () {
		characterController.damageReceiver.onFullDamageEffect -= giveBoost;
	}

}
