/// <summary>
/// Applies onHitReceivedArmor_belief to this character every time its damage receiver raises a full
/// damage effect, whatever the damage.
/// </summary>
public class Belief_ArmorOnHitReceivedScript : PerkScript {

	void Start () {
		characterController.damageReceiver.onFullDamageEffect += giveBoost;
	}

	void giveBoost (int damage, float stopTimeInflicted, CharacterController trueDealer, bool isCriticalHit) {
		characterController.applyPerk("onHitReceivedArmor_belief", characterController, true);
	}

	void OnDestroy () {
		characterController.damageReceiver.onFullDamageEffect -= giveBoost;
	}

}
