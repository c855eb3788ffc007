/// <summary>
/// Spawns an effect prefab at the player and plays a sound on Start, then keeps the effect on the
/// player until it deactivates.
/// </summary>
public class AnimatedBadgeEffectScript : PerkScript {

	protected string effectName;
	protected string soundName;
	private UnityEngine.GameObject effect;

	protected virtual void setupBadge() {}

	void Start () {
		// Must run before the spawn so that a subclass has already set the prefab and sound names.
		setupBadge();
		effect = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + effectName, playerController.transform.position, UnityEngine.Quaternion.identity, null).gameObject;
		EvilAudioManager.Self.PlaySFX("GLOBAL", soundName, EvilAudioManager.LoopType.NoLoop);
	}

	void LateUpdate () {
		// Once the effect is seen inactive the reference is dropped, and it is never followed
		// again.
		if (effect == null) { return; }
		if (effect.activeSelf) {
			effect.transform.position = playerController.transform.position;
		} else {
			effect = null;
		}
	}

}
