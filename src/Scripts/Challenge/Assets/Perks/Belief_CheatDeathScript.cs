/// <summary>
/// Once per 600-second window, intercepts the pre-death event, sets the incoming amount to half of
/// max health, and spawns an effect that follows the player until it deactivates.
/// </summary>
public class Belief_CheatDeathScript : PerkScript {

	private float startTime;
	private UnityEngine.GameObject effect;
	private float cooldown = 600f;

	void Start () {
		// Backdating by a full cooldown lets the first trigger through: at time 0 the check 0 <
		// -600 + 600 is false.
		startTime = - cooldown;
		characterController.damageReceiver.onPreDeath += cheatDeath;
	}

	void cheatDeath (ref int amount, CharacterController trueDealer) {
		// A second pre-death inside the window leaves the amount untouched.
		if (EvilTimer.time(0) < startTime + cooldown) { return; }
		startTime = EvilTimer.time(0);
		// For example, 75 max health gives RoundToInt(37.5) = 38.
		amount = UnityEngine.Mathf.RoundToInt(characterController.maxHealthPoints * 0.5f);
		effect = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/CheatDeath", playerController.transform.position, UnityEngine.Quaternion.identity, null).gameObject;
		EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
	}

	void LateUpdate () {
		if (effect == null) { return; }
		if (effect.activeSelf) {
			effect.transform.position = playerController.transform.position;
		} else {
			effect = null;
		}
	}

	void OnDestroy () {
		characterController.damageReceiver.onPreDeath -= cheatDeath;
	}

}
