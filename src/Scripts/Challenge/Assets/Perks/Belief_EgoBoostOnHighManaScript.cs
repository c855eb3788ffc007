/// <summary>
/// Keeps egoBoostHighMana_belief on the character while mana is at least 90 percent and the
/// character is alive, and removes it once mana drops below that. The check runs again on every
/// mana change and on every timed stats recalculation.
/// </summary>
public class Belief_EgoBoostOnHighManaScript : PerkScript {

	private float manaPercentage = 0.9f;

	void Start () {
		characterController.onManaPointsChanged += manageEgoBoost;
		characterController.connector.gameUnit.rpgUnit.onTimedStatsRecalc += manageEgoBoost;
	}

	void manageEgoBoost () {
		// The hasPerk tests stop repeated apply and remove calls. Removal only looks at mana, so a
		// character that dies at 95 percent keeps a perk it already has.
		if (characterController.manaPercentage >= manaPercentage && !characterController.isDead() && !characterController.connector.gameUnit.rpgUnit.hasPerk("egoBoostHighMana_belief")) {
			characterController.applyPerk("egoBoostHighMana_belief", characterController, true);
		} else if (characterController.manaPercentage < manaPercentage && characterController.connector.gameUnit.rpgUnit.hasPerk("egoBoostHighMana_belief")) {
			characterController.removePerk("egoBoostHighMana_belief", characterController, false);
		}
	}

	void OnDestroy () {
		playerController.onManaPointsChanged -= manageEgoBoost;
		if (playerController == null || playerController.connector == null) { return; }
		playerController.connector.gameUnit.rpgUnit.onTimedStatsRecalc -= manageEgoBoost;
	}

}
