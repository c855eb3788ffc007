/// <summary>
/// Adds two mana points and spawns a ManaGain effect at the player for each kill the character
/// reports.
/// </summary>
public class Belief_ManaOnKillScript : PerkScript {

	private int regenAmount = 2;

	void Start () {
		characterController.onKilledTarget += recMana;
	}

	void recMana (CharacterController target) {
		characterController.manaPoints += regenAmount;
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ManaGain", playerController.transform.position, UnityEngine.Quaternion.identity, null);
	}

	void OnDestroy () {
		playerController.onKilledTarget -= recMana;
	}

}
