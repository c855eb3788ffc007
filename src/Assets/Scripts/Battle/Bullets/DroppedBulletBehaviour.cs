/*
 * Spawns a pooled bullet that drops from a point instead of flying. create sets it up and may give
 * it a random sideways and upward kick, and then Rigidbody gravity moves it unless it is floating.
 * _FixedUpdate holds its rotation, ends it after duration and counters gravity by antigravity.
 * Damage and removal come from BulletBehaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DroppedBulletBehaviour : BulletBehaviour
{
	public string dropStartSfx;

	public bool floating;

	public float duration;

	public float randomRange;

	public float verticalPush;

	public float antigravity;

	public bool rotationLocked;

	private Quaternion startRotation;

	private float startTime;

	public static DroppedBulletBehaviour create(string bulletName, CharacterController bulletOwner, Vector3 pos, int impactPower, int stunPower = 0, string onHitPerks = "",  string[] hitTags = null, float randomSymmetricRotationDeg = 0)
	{
		DroppedBulletBehaviour component = SceneManager.Self.AddGamePrefab("StaticObjects/Bullets/" + bulletName, pos, billboardedRotation, null).GetComponent<DroppedBulletBehaviour>();
		if (!StringExt.IsNullOrEmpty(component.dropStartSfx))
		{
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", component.dropStartSfx, component.transform, EvilAudioManager.LoopType.NoLoop);
		}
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
		component.startRotation = billboardedRotation;
		component.bulletName = bulletName;
        component.setRpgvalues(impactPower, stunPower, onHitPerks);
		component.startTime = EvilTimer.timers[0].time;
		// myRigidbody is assigned only when the pool activates the object, and create relies on
		// that having happened here.
		component.myRigidbody.angularVelocity = Vector3.zero;
		component.myRigidbody.velocity = Vector3.zero;
		if (!component.floating)
		{
			component.myRigidbody.useGravity = true;
		}
		if (component.rotationLocked)
		{
			component.myRigidbody.freezeRotation = true;
		}
		if (component.randomRange != 0f || component.verticalPush != 0f)
		{
			// Example: randomRange 2 gives a horizontal velocity change anywhere within a radius
			// of 2, and verticalPush 5 gives an upward one between 4 and 6.
			Vector2 vector = UnityEngine.Random.insideUnitCircle * component.randomRange;
			component.myRigidbody.AddForce(new Vector3(vector.x, component.verticalPush * UnityEngine.Random.Range(0.8f, 1.2f), vector.y), ForceMode.VelocityChange);
		}
		component.spawnMuzzleEffect();
		return component;
	}

	protected override void _FixedUpdate()
	{
		if (rotationLocked)
		{
			base.transform.rotation = startRotation;
		}
		// A duration of 0 means no timed end; time is measured on timer 0 from the moment create
		// ran.
		if (duration != 0f && EvilTimer.timers[0].time > startTime + duration)
		{
			killBullet(true);
		}
		if (antigravity > 0f)
		{
			// ForceMode.Force divides by mass, so with mass 1 an antigravity of 1 cancels gravity
			// and 0.5 halves it.
			myRigidbody.AddForce(new Vector3(0f, -Physics.gravity.y * antigravity, 0f), ForceMode.Force);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		DamageReceiver component = SceneManager.Self.GetRootGameObject(other.transform).GetComponent<DamageReceiver>();
		// Removing a receiver that left lowers the hit count checked against numberOfAllowedHits.
		// It is not damaged again on re-entry, since targetsCollisionManaged still holds it.
		if (component != null && targetsHit.Contains(component))
		{
			targetsHit.Remove(component);
		}
	}
}
