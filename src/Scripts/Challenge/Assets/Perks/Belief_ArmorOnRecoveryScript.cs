/// <summary>
/// Applies onRecoveryArmor_belief to the character whenever the player raises onUnstunned.
/// </summary>
public class Belief_ArmorOnRecoveryScript : PerkScript {

	void Start () {
		playerController.onUnstunned += armorOnRecovery;
	}

	void armorOnRecovery () {
		characterController.applyPerk("onRecoveryArmor_belief", characterController, true);
	}

	void OnDestroy () {
		playerController.onUnstunned -= armorOnRecovery;
	}

}
