/*
 * Shared base for pooled projectiles. Subclasses spawn a prefab through SceneManager, call
 * initHittableTags and setRpgvalues, and then move the body in _FixedUpdate, while this class
 * handles lifetime, hits and removal. Pool activation resets the rigidbody and the timer and then
 * calls _Start. Deactivation clears owner colliders and event subscribers. OnTriggerEnter applies
 * damage to each matching DamageReceiver at most once, and wall collisions and liquid triggers go
 * through killBullet. Every ending sets destroy, and the next Update clears the hit lists, may
 * roll loot and returns the object to SceneManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class BulletBehaviour : MonoBehaviour {
	public string auxiliarySfx;

	public DamageDealer.HitFlags specialHitFlags;

	public WallHitPolicy wallHitPolicy;

	/// <summary>
	/// Tags a target's game unit must carry to be damaged. initHittableTags fills it, and
	/// OnTriggerEnter and the explosion setup read it.
	/// </summary>
	protected string[] hitTags;

	public bool explosive;

	public ExplosionBehaviour.AreaOfEffect explosionAreaOfEffect;

	public ExplosionBehaviour.ExplosionType explosionType;

	/// <summary>
	/// Marks the bullet for removal, which Update carries out on the next frame. Trigger, collision
	/// and hit-effect handlers return early once it is set.
	/// </summary>
	protected bool destroy;

	/// <summary>
	/// Seconds left before Update removes the bullet. It is reset to
	/// GameOptions.Self.maxBulletLifetime on each pool activation.
	/// </summary>
	protected float destroyTimer;

	protected CharacterController owner;

	[HideInInspector]
	public int impactPower;

	[HideInInspector]
	public int stunPower;

	[HideInInspector]
	public float stopTimeInflicted;

	public List<string> muzzleEffect;

	public List<string> hitEffect;

	public List<string> decalEffect;

	public List<string> zoneEffect;

	public string onDeathLootTable;

	[HideInInspector]
	public string bulletName = string.Empty;

    [HideInInspector]
    public string onHitPerks = string.Empty;

	public string bulletElement = string.Empty;

	public string bulletHitSfx = string.Empty;

	protected Rigidbody myRigidbody;

	/// <summary>
	/// Receivers actually damaged; its count is compared with numberOfAllowedHits.
	/// </summary>
	protected List<DamageReceiver> targetsHit = new List<DamageReceiver>();

	/// <summary>
	/// Every receiver OnTriggerEnter has already processed, damaged or not, so a target that
	/// overlaps again is skipped.
	/// </summary>
	protected List<DamageReceiver> targetsCollisionManaged = new List<DamageReceiver>();

	/// <summary>
	/// The owner's colliders, which OnCollisionEnter ignores so a bullet isn't killed by its
	/// shooter's body.
	/// </summary>
	protected List<Collider> collidersToAvoid = new List<Collider>();

	protected static Quaternion billboardedRotation = Quaternion.Euler(0f, 180f, 0f);

	protected static Vector3 effectLocation = new Vector3(0f, 0.05f, 0.05f);

	/// <summary>
	/// Counted hits before the bullet ends; 0 means no limit.
	/// </summary>
	public int numberOfAllowedHits;

	public bool bulletCanHitOwner;

	public float limitHitEffectAngle = 180f;
	public event OnBulletSpawn onBulletSpawn;
    public event OnBulletDestroy onBulletDestroy;

    public void setRpgvalues(int _impactPower, int _stunPower, string _onHitPerks, float _stopTimeInflicted = 0) { 
        impactPower = _impactPower;
        stunPower = _stunPower; 
        onHitPerks = _onHitPerks; 
        stopTimeInflicted = _stopTimeInflicted;
    }

    protected void spawnMuzzleEffect()
	{
		if (muzzleEffect.Count == 0) return;

		// Random.Range with int bounds excludes the upper bound, so the index is always valid.
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + muzzleEffect[Random.Range(0, muzzleEffect.Count)], this.transform.position + effectLocation, Quaternion.Euler(0f, 180f, (float)Random.Range(0, 360)), null);
	}

	protected void spawnHitEffect()
	{
		// Once the bullet is marked for removal, further hits play no sound or effect. killBullet
		// calls this before it sets destroy, so its own effect still shows.
		if (destroy)
		{
			return;
		}
		
		if (!StringExt.IsNullOrEmpty(bulletHitSfx))
        {
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", bulletHitSfx, transform, EvilAudioManager.LoopType.NoLoop);
		}
		else
		{
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric", transform, EvilAudioManager.LoopType.NoLoop);
		}

		// With no configured hit effect, a GenericHit prefab is used. The Z roll is random within
		// ±limitHitEffectAngle, so the default of 180 allows any angle.
		if (hitEffect.Count == 0)
		{
			SceneManager.Self.AddGamePrefab("StaticObjects/Effects/GenericHit", this.transform.position + effectLocation, Quaternion.Euler(0f, 180f, Random.Range(-limitHitEffectAngle, limitHitEffectAngle)), null);
		}
		else
		{
			SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + hitEffect[Random.Range(0, hitEffect.Count)], this.transform.position + effectLocation, Quaternion.Euler(0f, 180f, Random.Range(-limitHitEffectAngle, limitHitEffectAngle)), null);
		}
		spawnDecalEffect();
		spawnZoneEffect();
	}

	protected void spawnDecalEffect()
	{
		if (decalEffect.Count != 0)
		{
			// The decal is raised 3 units and laid flat with a random yaw. Once the prefab exists,
			// the callback sizes it to the bullet's X scale.
			SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + decalEffect[Random.Range(0, decalEffect.Count)], this.transform.position + effectLocation + new Vector3(0f, 3f, 0f), Quaternion.Euler(90f, (float)Random.Range(0, 360), 0f), (GamePrefab gp) => 
			{
				gp.GetComponent<DecalAutoRemover>().setRadius(this.transform.localScale.x);
			});
		}
	}

	protected void spawnZoneEffect()
	{
		if (zoneEffect.Count != 0)
		{
			SceneManager.Self.AddGamePrefab("StaticObjects/CombatPrefabs/" + zoneEffect[Random.Range(0, zoneEffect.Count)], transform.position + effectLocation + new Vector3(0f, 3f, 0f), Quaternion.Euler(90f, (float)Random.Range(0, 360), 0f), delegate (GamePrefab gp)
			{
				// Zone prefabs are sized like decals. When they carry a StandardZoneDecal, they
				// are bound to the bullet's owner.
				gp.GetComponent<DecalAutoRemover>().setRadius(transform.localScale.x);
				StandardZoneDecal component = gp.GetComponent<StandardZoneDecal>();
				if (component != null)
				{
					component.setupDecal(owner);
				}
			});
		}
	}

	private void onObjectActivated(PooledObjectControllerBehaviour myself)
	{
		myRigidbody = GetComponent<Rigidbody>();
		// Ignore makes the body kinematic; Collide and Kill leave it dynamic.
		if (wallHitPolicy != WallHitPolicy.Ignore)
		{
			myRigidbody.isKinematic = false;
		}
		else
		{
			myRigidbody.isKinematic = true;
		}
		// Pooled bodies keep their old motion, so velocity is zeroed before reuse.
		myRigidbody.angularVelocity = Vector3.zero;
		myRigidbody.velocity = Vector3.zero;
		destroyTimer = GameOptions.Self.maxBulletLifetime;
		init();
	}

	protected virtual void _Start()
	{
	}

	protected void initHittableTags(CharacterController bulletOwner, string[] constructorHitTags)
	{
		owner = bulletOwner;
		// Null or empty tags mean everything friend or foe when there is no owner, and otherwise
		// whatever is opposite to the owner's unit.
		if (constructorHitTags == null || constructorHitTags.Length == 0)
		{
			if (owner == null)
			{
				hitTags = new string[]
				{
					"friend",
					"foe"
				};
			}
			else
			{
				hitTags = DamageDealer.friendOrFoeTagTranslator(owner.connector.gameUnit, "OPPOSITE");
			}
		}
		else
		{
			hitTags = constructorHitTags;
		}
		if (owner != null)
		{
			// Cached so OnCollisionEnter can ignore the shooter's own colliders; triggers use the
			// damageReceiver check instead.
			Collider[] componentsInChildren = owner.GetComponentsInChildren<Collider>();
			foreach (Collider collider in componentsInChildren)
			{
				collidersToAvoid.Add(collider);
			}
		}
	}

	private void Start()
	{
		PooledObjectControllerBehaviour component = base.GetComponent<PooledObjectControllerBehaviour>();
		// Subscribes once per instance, and the pool then drives reset and cleanup on each reuse.
		component.onActivation += onObjectActivated;
		component.onDeactivation += onObjectDeactivated;
	}

	private void init()
	{
		destroy = false;
		GamePlayManager.registerRigidbody(myRigidbody, false);
		_Start();
	}

	private void onObjectDeactivated(PooledObjectControllerBehaviour myself)
	{
		collidersToAvoid.Clear();
        // Clearing the events stops subscribers of one shot from firing for the next use of the
        // same pooled object.
        GamePlayManager.unregisterRigidbody(myRigidbody);
        onDeathLootTable = null;
        onBulletSpawn = null;
        onBulletDestroy = null;
    }

	private void Update()
	{
		// The clip area is a 2D rect on the ground plane, so world X and Z become rect X and Y.
		Vector3 vector = new Vector3(base.transform.position.x, base.transform.position.z, 0f);
		Rect clipArea = TileMap3dManager.Self.quadtree.getClipArea();
		destroyTimer -= EvilTimer.timers[0].deltaTime;
		// Leaving the clip area always ends the bullet. The lifetime check is skipped when
		// maxBulletLifetime is 0, so such bullets last until they hit something or leave the area.
		if (!clipArea.Contains(vector) || (destroyTimer <= 0f && GameOptions.Self.maxBulletLifetime != 0))
		{
			destroy = true;
		}
		if (destroy)
		{
			targetsHit.Clear();
			targetsCollisionManaged.Clear();
			if (!StringExt.IsNullOrEmpty(onDeathLootTable))
			{
				// Loot is rolled at the bullet's final position. onBulletSpawn fires once with the
				// items, and only when something dropped.
				List<GameUnit> lootItems = LootSystem.rollAndDropLoot(onDeathLootTable, this.transform.position, owner, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset, BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier, -1);
				if (onBulletSpawn != null && lootItems.Count != 0)
				{
					onBulletSpawn(lootItems);
					onBulletSpawn = null;
				}
			}
			SceneManager.Self.RemoveGamePrefab(base.gameObject.GetComponent<GamePrefab>(), false);
		}
		else if (!GamePlayManager.gamePaused)
		{
			// Subclass per-frame logic runs only while the bullet is alive and the game is
			// unpaused.
			_Update();
		}
	}

	protected virtual void _Update()
	{
	}

	private void FixedUpdate()
	{
		if (!GamePlayManager.gamePaused)
		{
			_FixedUpdate();
		}
	}

	protected virtual void _FixedUpdate()
	{
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Checks run in order: owner colliders first, then bullets already marked for removal.
		// Only the Kill policy ends the bullet on contact.
		if (collidersToAvoid.Contains(collision.collider))
		{
			return;
		}
		if (destroy)
		{
			return;
		}
		if (wallHitPolicy != WallHitPolicy.Kill)
		{
			return;
		}
		killBullet(true);
	}

	protected void killBullet(bool canExplode)
	{
		// Explosives hand damage to a spawned Explosion that carries the same power, perks,
		// element, owner and tags; other bullets just play the hit effect.
		if (explosive && canExplode)
		{
			ExplosionBehaviour component = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Explosion", this.transform.position, Quaternion.identity, null).GetComponent<ExplosionBehaviour>();
			component.setupExplosionParameters(impactPower, stunPower, onHitPerks, explosionAreaOfEffect, explosionType, bulletElement, owner, hitTags);
		}
		else
		{
			spawnHitEffect();
		}

		// The destroy callback fires at most once, since it is cleared after the call.
		if (onBulletDestroy != null)
		{
			onBulletDestroy();
			onBulletDestroy = null;
		}

		destroy = true;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (destroy)
		{
			return;
		}
		// A trigger on the liquid layer ends the bullet like a wall would, unless the policy is
		// Ignore.
		if (other.gameObject.layer == GameOptions.liquidLayer && wallHitPolicy != WallHitPolicy.Ignore)
		{
			killBullet(true);
		}
		else
		{
			// The DamageReceiver is looked up on the root object, so a child collider of a
			// character counts as that character.
			DamageReceiver component = SceneManager.Self.GetRootGameObject(other.transform).GetComponent<DamageReceiver>();
			if (!(component == null) && !targetsCollisionManaged.Contains(component))
			{
				// Skips only when the target is the owner's own receiver and bulletCanHitOwner is
				// false.
				if (!(owner != null) || bulletCanHitOwner || !(component == owner.damageReceiver))
				{
					// The receiver is recorded before the tag checks, so one without a matching
					// tag is never checked again either.
					targetsCollisionManaged.Add(component);
					for (int i = 0; i < hitTags.Length; i++)
					{
						if (component.gameUnit.isTagged(hitTags[i]))
						{
							if (!explosive)
							{
								DamageOutcome damageOutcome = DamageDealer.dealGenericDamage(component, impactPower, stunPower, onHitPerks, bulletElement, owner, DamageDealerTypes.Bullet, specialHitFlags, stopTimeInflicted);
								// Dodged or externally denied hits don't count and show no effect.
								// Example: numberOfAllowedHits 2 ends the bullet on the second
								// counted hit, while 0 lets it pierce without limit.
								if (damageOutcome != DamageOutcome.Dodged && damageOutcome != DamageOutcome.ExternalDeny)
								{
									targetsHit.Add(component);
									spawnHitEffect();
									if (targetsHit.Count >= numberOfAllowedHits && numberOfAllowedHits != 0)
									{
										destroy = true;
									}
								}
							}
							else
							{
								// An explosive bullet detonates on the first matching target
								// instead of dealing direct damage.
								killBullet(true);
							}
							break;
						}
					}
				}
			}
		}
	}

	public enum WallHitPolicy
	{
		Ignore,
		Collide,
		Kill
	}

	public delegate void OnBulletDestroy();

	public delegate void OnBulletSpawn(List<GameUnit> spawnList);

}
