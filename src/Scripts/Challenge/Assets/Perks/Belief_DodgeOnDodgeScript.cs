/// <summary>
/// Applies onDodgeDodge_belief to this character each time its damage receiver reports a dodged
/// attack.
/// </summary>
public class Belief_DodgeOnDodgeScript : PerkScript {

	void Start () {
		characterController.damageReceiver.onDodged += giveBoost;
	}

	void giveBoost (CharacterController trueDealer) {
		characterController.applyPerk("onDodgeDodge_belief", characterController, true);
	}

	void OnDestroy () {
		characterController.damageReceiver.onDodged -= giveBoost;
	}

}
