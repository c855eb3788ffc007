/// <summary>
/// Adds one mana point and spawns a ManaGain effect at the player each time the character picks up
/// salami.
/// </summary>
public class Belief_ManaOnSalamiScript : PerkScript {

	private int regenAmount = 1;

	void Start () {
		characterController.onSalamiPickup += recMana;
	}

	void recMana () {
		characterController.manaPoints += regenAmount;
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ManaGain", playerController.transform.position, UnityEngine.Quaternion.identity, null);
	}

	void OnDestroy () {
		playerController.onSalamiPickup -= recMana;
	}

}
