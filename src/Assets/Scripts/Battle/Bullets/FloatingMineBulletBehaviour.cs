/*
 * Flies like a ForwardBulletBehaviour but eases out along the deceleration curve in GameOptions.
 * It then rests on the floor and pulls itself toward the nearest character that matches its tags.
 * Its own lifetime, counted from creation, ends it whether it is in flight or resting.
 */
using UnityEngine;

public class FloatingMineBulletBehaviour : ForwardBulletBehaviour
{	
	public float lifetime;

	public float attractionForce;

	public float attractionRange;

	private float startTime;

	protected override void _bulletCreation()
	{
		// Lifetime is measured on timer 0 from this point.
		startTime = EvilTimer.time(0);
	}
	
	protected override void _Update()
	{
		// Keeps the parent's facing and spin updates.
		base._Update();
		if (EvilTimer.time(0) > startTime + lifetime) // Mine killed.
		{
			if(showHitOnFlightEnd) spawnHitEffect();
			destroy = true;
		}
	}

	protected override void _FixedUpdate()
	{
		// Unlike the base class, the curve value, not timeFactor itself, sets how far along the
		// range the mine is.
		if (timeFactor < 1f) // Mine flight
		{
			timeFactor += EvilTimer.timers[0].fixedDeltaTime / overridableTimeOfFlight;
			float bulletDeceleration = GameOptions.Self.floatingBulletsDeceleration.Evaluate(timeFactor) * overridableRange;
			float heightMovement = bulletTrajectory.Evaluate(timeFactor) * heightOverrideFactor;
			Vector3 vector = direction.normalized * bulletDeceleration;
			GetComponent<Rigidbody>().MovePosition(startPos + new Vector3(vector.x, heightMovement - 1f, vector.z));
		}
		else // Mine onfloor
		{
			if (dieOnFlightEnd) // If die on flight end, kill.
			{
				if (showHitOnFlightEnd) spawnHitEffect();
				destroy = true;
				return;
			}
			DamageReceiver target = null;
			float targetDist = 10000f;
			// Only character-layer colliders within attractionRange are checked, triggers
			// included. The results go into the shared GameOptions.detectedColliders buffer.
			int overlapper = Physics.OverlapSphereNonAlloc(transform.position, attractionRange, GameOptions.detectedColliders, (1 << GameOptions.characterLayer), QueryTriggerInteraction.Collide);
			for (int i = 0; i < overlapper; i++)
			{
				DamageReceiver d = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<DamageReceiver>();
				if (d != null)
				{
					bool isValidTarget = false;
					// With no hit tags, any receiver qualifies.
					if (hitTags == null)
					{
						isValidTarget = true;
					}
					else
					{
						GameUnit g = d.characterController.connector.gameUnit;
						for (int k = 0; k < hitTags.Length; k++)
						{
							if (g.isTagged(hitTags[k]))
							{
								isValidTarget = true;
								break;
							}
						}
					}
					if (isValidTarget)
					{
						float tempDist = Vector3.Distance(transform.position, d.transform.position);
						if (tempDist < targetDist)
						{
							target = d;
							targetDist = tempDist;
						}
					}
				}
			}
			if (target == null) return;

			Vector3 force = target.transform.position - transform.position;
			// The pull falls with the square of distance: at 2 units it is a quarter of the pull
			// at 1 unit. Only the horizontal part of the offset is used.
			float forceStrenghtByDistance = 1f / (targetDist * targetDist);

			myRigidbody.AddForce(attractionForce * forceStrenghtByDistance * new Vector3(force.x, 0f, force.z), ForceMode.Acceleration);
		}
	}
}
