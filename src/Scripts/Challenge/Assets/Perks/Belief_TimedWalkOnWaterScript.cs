/// <summary>
/// Grants cometWaterWalking on Start and limits it to ten seconds of continuous time in water. Each
/// liquid update in water advances a timer and drops the perk once the timer completes. Any other
/// liquid cancels the timer and restores the perk, and death also removes it.
/// </summary>
public class Belief_TimedWalkOnWaterScript : PerkScript {

	private bool hasPerkActive;
	private TimeBuildupEvent perkActiveTimer = new TimeBuildupEvent();
	private float activeTime = 10f;

	void Start () {
		characterController.onLiquidInteractionUpdate += waterWalkingCheck;
		hasPerkActive = true;
		characterController.applyPerk("cometWaterWalking", characterController, true);
		characterController.onDeath += clearOnDeath;
	}

	void clearOnDeath () {
		hasPerkActive = false;
		characterController.removePerk("cometWaterWalking", characterController, false);
	}

	void waterWalkingCheck (float deltaTime, string liquidElementName, bool isLiquidShallow, bool isLiquidWalkable) {
		if (liquidElementName == "water") {
			// Once hasPerkActive is false the timer stops advancing, so the character must touch a
			// non-water liquid to re-arm the perk.
			if (hasPerkActive && perkActiveTimer.iterateEvent(deltaTime, activeTime)) {
				hasPerkActive = false;
				characterController.removePerk("cometWaterWalking", characterController, false);
			}
		} else {
			perkActiveTimer.CancelEvent();
			if (!hasPerkActive) {
				hasPerkActive = true;
				characterController.applyPerk("cometWaterWalking", characterController, true);
			}
		}
	}

	void OnDestroy () {
		characterController.onDeath -= clearOnDeath;
		characterController.onLiquidInteractionUpdate -= waterWalkingCheck;
	}

}
