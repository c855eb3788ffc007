/// <summary>
/// On the character's death, spawns a magic shockwave, gives the player the super grace time, and
/// deals two sphere hits of size 2. Same-side units take the negated heal value as true damage, and
/// opposite-side units take the positive value as magic. It then leaves a TragiComicZone whose two
/// area traps repeat that split at tick strength for skillTime seconds. All amounts scale with the
/// rounded profile experience level.
/// </summary>
public class Belief_HealingExplosionOnDeathScript : PerkScript {

	private float radius = 1.5f;
	private float skillTime = 20f;

	void Start () {
		characterController.onDeath += healingExplosion;
	}

	int healTick {
		get {
			// The experience level is rounded to an int, so level 7.6 gives 8.
			return UnityEngine.Mathf.RoundToInt(TorletraProfileSavegame.getExperienceLevel());
		}
	}

	int explosionHeal {
		get {
			// Five ticks' worth; for example, a tick of 8 gives 40.
			return healTick * 5;
		}
	}

	void healingExplosion () {
		EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosionMagicL", characterController.transform, EvilAudioManager.LoopType.NoLoop);
		// Only this visual shockwave uses the 1.5 radius field; the two damage spheres below pass
		// 2.
		SceneManager.Self.AddGamePrefab(
			"StaticObjects/Effects/ExplosionShockwaveMagic",
			characterController.transform.position + new UnityEngine.Vector3(0f, 0.1f, 0f),
			UnityEngine.Quaternion.Euler(90f, 0f, UnityEngine.Random.Range(0, 360)),
			null
		).GetComponent<ExplosionAreaTween>().setRadius(radius);
		playerController.setGracePeriod(GameOptions.Self.playerSuperGraceTime);
		// The SAME call passes -explosionHeal and the OPPOSITE call passes +explosionHeal. Both
		// are flagged undodgeable and able to hit stunned units.
		DamageDealer.dealGenericSphereDamage(
			characterController,
			characterController.transform.position,
			2f, "SAME", true,
			-explosionHeal, 0, string.Empty, "true",
			DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned
		);
		DamageDealer.dealGenericSphereDamage(
			characterController,
			characterController.transform.position,
			2f, "OPPOSITE", true,
			explosionHeal, 0, string.Empty, "magic",
			DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned
		);
		UnityEngine.GameObject tragiComicZone = SceneManager.Self.AddGamePrefab(
			"StaticObjects/CombatPrefabs/TragiComicZone",
			characterController.transform.position + new UnityEngine.Vector3(0f, 3f, 0f),
			UnityEngine.Quaternion.Euler(90f, 0f, UnityEngine.Random.Range(0, 360)),
			null
		).gameObject;
		// Recycles after skillTime + 2 = 22 seconds, which comes after the decal fades between 20
		// and 20.5 seconds.
		tragiComicZone.GetComponent<EffectRecycler>().setRecycleTime(skillTime + 2f, false);
		DecalAutoRemover DAR = tragiComicZone.GetComponent<DecalAutoRemover>();
		DAR.setRadius(radius);
		DAR.setFadeTimes(skillTime, skillTime + 0.5f);
		// Needs at least two AreaTrap components on the prefab: index 0 targets same-side units
		// and index 1 targets opposite-side units.
		AreaTrap[] AT = tragiComicZone.GetComponents<AreaTrap>();
		AT[0].setTrapTrueDealer(characterController);
		// The per-tick value is a fifth of the explosion value: -healTick as true damage, against
		// explosionHeal's five ticks.
		AT[0].overrideTrapValues(1f, 0f, - healTick, 0, string.Empty, "true");
		AT[0].hittableTags = DamageDealer.friendOrFoeTagTranslator(characterController.connector.gameUnit, "SAME");
		AT[1].setTrapTrueDealer(characterController);
		// Opposite-side units take +healTick as magic, which mirrors the second explosion call.
		AT[1].overrideTrapValues(1f, 0f, healTick, 0, string.Empty, "magic");
		AT[1].hittableTags = DamageDealer.friendOrFoeTagTranslator(characterController.connector.gameUnit, "OPPOSITE");
	}

	void OnDestroy () {
		if (characterController == null) { return; }
		playerController.onDeath -= healingExplosion;
	}

}
