/// <summary>
/// Keeps egoBoostLowHp_belief on the character while health is at or below 20 percent and the
/// character is alive, and removes it once health rises above that. The check runs again on every
/// health change and on every timed stats recalculation.
/// </summary>
public class Belief_EgoBoostOnLowHpScript : PerkScript {

	private float hpPercentage = 0.2f;

	void Start () {
		characterController.onHealthPointsChanged += manageEgoBoost;
		characterController.connector.gameUnit.rpgUnit.onTimedStatsRecalc += manageEgoBoost;
	}

	void manageEgoBoost () {
		// The hasPerk tests stop repeated apply and remove calls. Removal only looks at health, so
		// a character that dies at 10 percent keeps a perk it already has.
		if (characterController.healthPercentage <= hpPercentage && !characterController.isDead() && !characterController.connector.gameUnit.rpgUnit.hasPerk("egoBoostLowHp_belief")) {
			characterController.applyPerk("egoBoostLowHp_belief", characterController, true);
		} else if (characterController.healthPercentage > hpPercentage && characterController.connector.gameUnit.rpgUnit.hasPerk("egoBoostLowHp_belief")) {
			characterController.removePerk("egoBoostLowHp_belief", characterController, false);
		}
	}

	void OnDestroy () {
		playerController.onHealthPointsChanged -= manageEgoBoost;
		if (playerController == null || playerController.connector == null) { return; }
		playerController.connector.gameUnit.rpgUnit.onTimedStatsRecalc -= manageEgoBoost;
	}

}
