/// <summary>
/// Applies timedClassEgoBoost_belief to this character for each kill it reports through
/// onKilledTarget.
/// </summary>
public class Belief_ClassEgoBonusOnKillScript : PerkScript {

	void Start () {
		characterController.onKilledTarget += giveBoost;
	}

	void giveBoost (CharacterController target) {
		characterController.applyPerk("timedClassEgoBoost_belief", characterController, true);
	}

	void OnDestroy () {
		playerController.onKilledTarget -= giveBoost;
	}

}
