public class Belief_ShieldOnSpecialScript : PerkScript {

	void Start () {
		playerController.onSuperActionExecuted += manaRegenOnRecovery;
	}

	void manaRegenOnRecovery () {
		characterController.applyPerk("shieldOnSpecial_belief", characterController, true);
	}

	void OnDestroy () {
		playerController.onSuperActionExecuted -= manaRegenOnRecovery;
	}

}
