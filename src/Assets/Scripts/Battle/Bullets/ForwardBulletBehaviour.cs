/*
 * Moves a pooled bullet along a straight ground line while an AnimationCurve sets its height. Each
 * physics step places the rigidbody directly from a normalized time. create spawns and configures
 * the prefab, rolls the per-shot randomness and then calls _bulletCreation for subclasses. _Update
 * keeps the sprite's facing and spin in step with the direction.
 */
using UnityEngine;

public class ForwardBulletBehaviour : BulletBehaviour
{
	public float timeOfFlight;

	public float range;

	public float randomRangeFactor;

	public float randomHeightFactor;

	public float randomTimeOfFlightFactor;

	[HideInInspector]
	public float overridableTimeOfFlight;

	[HideInInspector]
	public float overridableRange;

	protected float heightOverrideFactor = 1f;

	protected Vector3 startPos;

	protected Vector3 direction;

	public AnimationCurve bulletTrajectory;

	public bool dieOnFlightEnd;

	public bool showHitOnFlightEnd;

	protected float originalScaleX;

	public bool canChangeDirMidFlight;

	/// <summary>
	/// Normalized flight progress: 0 at launch and 1 when the range is covered.
	/// </summary>
	protected float timeFactor;

	public bool alignWithForwardMotion;

	public float randomRotationMax;
	public float fixedRotationMin;
	protected float rolledRandomRotation;

	public Transform shadow;

	public static ForwardBulletBehaviour create(string bulletName, CharacterController bulletOwner, Vector3 pos, Vector3 direction, int impactPower, int stunPower, string onHitPerks, float stopTimeInflicted = 0, string[] hitTags = null, float randomSymmetricRotationDeg = 0)
	{
		ForwardBulletBehaviour component = SceneManager.Self.AddGamePrefab("StaticObjects/Bullets/" + bulletName, pos, ForwardBulletBehaviour.billboardedRotation, null).GetComponent<ForwardBulletBehaviour>();
		component.specialHitFlags = DamageDealer.HitFlags.None;
		if (randomSymmetricRotationDeg != 0f)
		{
			if (component.GetComponent<PerspectiveScaleFixer>().neverRotates)
			{
				Debug.LogError("Cannot rotate bullet " + bulletName + ". Unlock rotation in Scale Fixer");
			}
			else
			{
				component.transform.rotation *= Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-randomSymmetricRotationDeg, randomSymmetricRotationDeg));
			}
		}
		component.initHittableTags(bulletOwner, hitTags);
		component.bulletName = bulletName;
		component.direction = direction.normalized;
		component.setRpgvalues(impactPower, stunPower, onHitPerks, stopTimeInflicted);
		component.timeFactor = 0f;
		component.startPos = pos;
		// Pooled objects keep the scale set on earlier shots, so the unflipped X scale is cached
		// only the first time.
		if (component.originalScaleX == 0f)
		{
			component.originalScaleX = component.transform.localScale.x;
		}
		if (component.alignWithForwardMotion)
		{
			component.transform.localScale = new Vector3(-component.originalScaleX, component.transform.localScale.y, component.transform.localScale.z);
			// Atan2 gives the heading on the ground plane in radians, and 57.29578 converts it to
			// degrees. Example: direction (0,0,1) gives a 90 degree roll.
			component.transform.rotation = Quaternion.Euler(0f, 180f, Mathf.Atan2(direction.normalized.z, direction.normalized.x) * 57.29578f); ;
		}
		else
		{
			// The sprite is mirrored by direction: a bullet moving toward positive X gets a
			// negative X scale, and one moving the other way keeps it positive.
			component.transform.localScale = new Vector3(component.originalScaleX * Mathf.Sign(-direction.x), component.transform.localScale.y, component.transform.localScale.z);
		}
		// The muzzle effect and randomness come after scale and rotation are final, and the
		// subclass hook comes last.
		component.spawnMuzzleEffect();
		component.initializeBulletRandomness();
		component._bulletCreation();
		return component;
	}

	protected virtual void _bulletCreation() { }

	private void initializeBulletRandomness ()
	{
		if (randomTimeOfFlightFactor != 0f) overridableTimeOfFlight = UnityEngine.Random.Range(timeOfFlight*(1f-randomRangeFactor), timeOfFlight * (1f + randomRangeFactor));
		else overridableTimeOfFlight = timeOfFlight;

		// Example: range 10 with randomRangeFactor 0.2 gives a range between 8 and 12.
		if (randomRangeFactor != 0f) overridableRange = UnityEngine.Random.Range(range *(1f-randomRangeFactor), range * (1f + randomRangeFactor));
		else overridableRange = range;

		if (randomHeightFactor != 0f) heightOverrideFactor = UnityEngine.Random.Range (1f - randomHeightFactor, 1f + randomHeightFactor);
		else heightOverrideFactor = 1f;

		if (randomRotationMax != 0) rolledRandomRotation = UnityEngine.Random.Range(-randomRotationMax, randomRotationMax);
		else rolledRandomRotation = 0f;

		if(shadow!=null) shadow.rotation = Quaternion.Euler(90f, 0f, 0f);
	}

	protected override void _FixedUpdate()
	{
		// Example: an overridableTimeOfFlight of 0.5 with a 0.02 step adds 0.04 per step and
		// reaches 1 after 25 steps. The position is startPos plus direction times timeFactor times
		// range, with the curve height minus 1 on Y.
		timeFactor += EvilTimer.timers[0].fixedDeltaTime / overridableTimeOfFlight;
		float bulletDeceleration = timeFactor * overridableRange;
		float heightMovement = bulletTrajectory.Evaluate(timeFactor) * heightOverrideFactor;
		Vector3 vector = direction.normalized * bulletDeceleration;
		myRigidbody.MovePosition(startPos + new Vector3(vector.x, heightMovement - 1f, vector.z));
		// Without dieOnFlightEnd, timeFactor keeps growing and the bullet travels past its range
		// until a hit or the lifetime ends it.
		if (dieOnFlightEnd && timeFactor >= 1f)
		{
			if (showHitOnFlightEnd) spawnHitEffect();
			destroy = true;
		}
	}

	protected override void _Update()
	{

		if (canChangeDirMidFlight)
		{
			// Lets the facing follow direction if it changes during flight.
			transform.localScale = new Vector3(originalScaleX * Mathf.Sign(-direction.x), transform.localScale.y, transform.localScale.z);
		}
		if (alignWithForwardMotion)
		{
			transform.rotation = Quaternion.Euler(0f, 180f, Mathf.Atan2(direction.normalized.z, direction.normalized.x) * 57.29578f); ;
		}
		if(randomRotationMax != 0 || fixedRotationMin != 0)
		{
			// Spin in degrees per second: fixedRotationMin flips with the sprite's facing, and the
			// per-shot random roll is added to it.
			float random = (fixedRotationMin * Mathf.Sign(transform.localScale.x) + rolledRandomRotation) * EvilTimer.deltaTime(0);
			transform.Rotate(new Vector3(0f, 0f, random));
			// The shadow is held at a fixed world rotation so the spin doesn't tilt it.
			if (shadow != null) shadow.rotation = Quaternion.Euler(90f, 0f, 0f);
		}
	}
}
