/// <summary>
/// Applies shieldOnSpecial_belief to the character each time the player executes a super action.
/// </summary>
public class Belief_ShieldOnSpecialScript : PerkScript {

	void Start () {
		playerController.onSuperActionExecuted += giveShield;
	}

	void giveShield () {
		characterController.applyPerk("shieldOnSpecial_belief", characterController, true);
	}

	void OnDestroy () {
		playerController.onSuperActionExecuted -= giveShield;
	}

}
