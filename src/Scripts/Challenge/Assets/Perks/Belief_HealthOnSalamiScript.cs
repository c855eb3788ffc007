/// <summary>
/// Adds one health point and spawns an HpGain effect at the player each time the character picks up
/// salami.
/// </summary>
public class Belief_HealthOnSalamiScript : PerkScript {

	private int regenAmount = 1;

	void Start () {
		characterController.onSalamiPickup += recHp;
	}

	void recHp () {
		characterController.healthPoints += regenAmount;
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/HpGain", playerController.transform.position, UnityEngine.Quaternion.identity, null);
	}

	void OnDestroy () {
		playerController.onSalamiPickup -= recHp;
	}

}
