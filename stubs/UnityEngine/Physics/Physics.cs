// Stands in for Unity's engine (UnityEngine.Physics): real: gravity, ray and sphere casts and overlap queries
// against the enabled colliders of active objects, filtered by layer mask and triggers; and, each fixed step,
// rigidbody motion, pushing moving bodies out of what they touch, and the OnTrigger*/OnCollision* messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Physics
	{
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = -5;

		// How near two shapes count as touching.
		const float Touch = 1e-3f;

		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		// The enabled colliders of active objects (FindObjectsOfType finds only those) on the mask's layers, triggers
		// unless the query ignores them.
		static List<Collider> Live(int layerMask, QueryTriggerInteraction triggers)
		{
			List<Collider> live = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				// UseGlobal lets triggers in just as Collide does, and no global switch is read
				// here, while Unity decides UseGlobal by Physics.queriesHitTriggers.
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
					&& !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore))
				{
					live.Add(c);
				}
			}
			return live;
		}

		// Every collider a sphere of the radius (0: a ray) meets going from origin along direction.
		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float length = direction.magnitude;
			if (length < 1e-6f)
			{
				return hits;
			}
			Vector3 d = direction / length;
			foreach (Collider c in Live(layerMask, triggers))
			{
				Shape s = c.shape;
				if ((s.Closest(origin) - origin).sqrMagnitude < radius * radius)
				{
					continue;	// starts inside it
				}
				if (s.Cast(origin, d, radius, out float t, out Vector3 n) && t <= maxDistance)
				{
					hits.Add(new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c });
				}
			}
			return hits;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			foreach (RaycastHit h in hits)
			{
				if (hitInfo.collider == null || h.distance < hitInfo.distance)
				{
					hitInfo = h;
				}
			}
			return hitInfo.collider != null;
		}

		static int Fill<T>(List<T> found, T[] results)
		{
			int n = Mathf.Min(found.Count, results.Length);
			found.CopyTo(0, results, 0, n);
			return n;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(Cast(origin, 0, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Cast(origin, 0, direction, maxDistance, layerMask, queryTriggerInteraction), results);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		static List<Collider> Overlap(Shape shape, int layerMask, QueryTriggerInteraction triggers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live(layerMask, triggers))
			{
				if (Shape.Distance(shape, c.shape) <= Touch)
				{
					found.Add(c);
				}
			}
			return found;
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Overlap(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction), results);
		}

		public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Overlap(Shape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction), results);
		}
	}
}
