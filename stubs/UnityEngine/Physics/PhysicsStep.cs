// Stands in for Unity's engine (UnityEngine.Physics' simulation step): real: moves the rigidbodies, finds the
// colliders that touch (a pair needs a rigidbody on one side: a trigger pair any, a collision pair a
// non-kinematic one), pushes moving bodies out of solid contacts, and sends OnTriggerEnter/Stay/Exit(Collider)
// and OnCollisionEnter/Stay/Exit(Collision) to both sides' objects (and their rigidbodies' objects).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Physics
	{
		// A touching pair, the same whichever way round; the contact is seen from a (normal towards a).
		sealed class Pair
		{
			public Collider a, b;
			public bool trigger;
			public Vector3 point, normal;

			public override bool Equals(object o)
			{
				Pair p = o as Pair;
				return p != null && (ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b) || ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a));
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
			}
		}

		static HashSet<Pair> touching = new HashSet<Pair>();

		// Called by the player loop once each fixed step: moves rigidbodies and raises trigger/collision messages.
		internal static void FixedStep(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = (Rigidbody)o;
				body.Integrate(dt);
				bodies.Add(body);
			}

			List<Collider> live = Live(AllLayers, QueryTriggerInteraction.Collide);
			Rigidbody[] owners = new Rigidbody[live.Count];
			Vector3[] mins = new Vector3[live.Count], maxs = new Vector3[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				owners[i] = live[i].attachedRigidbody;
				Bounds box = live[i].bounds;
				mins[i] = box.min;
				maxs[i] = box.max;
			}
			HashSet<Rigidbody> held = new HashSet<Rigidbody>();
			HashSet<Pair> now = new HashSet<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				Rigidbody ri = owners[i];
				if (ri == null || !ri.detectCollisions)
				{
					continue;
				}
				for (int j = 0; j < live.Count; j++)
				{
					Rigidbody rj = owners[j];
					if (mins[i].x > maxs[j].x + Touch || mins[j].x > maxs[i].x + Touch || mins[i].y > maxs[j].y + Touch
						|| mins[j].y > maxs[i].y + Touch || mins[i].z > maxs[j].z + Touch || mins[j].z > maxs[i].z + Touch
						|| rj == ri || rj != null && (j < i || !rj.detectCollisions))
					{
						continue;
					}
					bool trigger = live[i].isTrigger || live[j].isTrigger;
					if (!trigger && ri.isKinematic && (rj == null || rj.isKinematic))
					{
						continue;
					}
					Pair pair = Contact(live[i], live[j], ri, rj, trigger);
					if (pair != null)
					{
						now.Add(pair);
						if (!trigger)
						{
							held.Add(ri);
							if (rj != null)
							{
								held.Add(rj);
							}
						}
					}
				}
			}
			foreach (Rigidbody body in bodies)
			{
				body.CheckSleep(held.Contains(body));
			}

			HashSet<Pair> before = touching;
			touching = now;
			foreach (Pair pair in now)
			{
				Send(pair, before.Contains(pair) ? "Stay" : "Enter");
			}
			foreach (Pair pair in before)
			{
				if (!now.Contains(pair) && Usable(pair.a) && Usable(pair.b))
				{
					Send(pair, "Exit");
				}
			}
		}

		static bool Usable(Collider c)
		{
			return c != null && c.enabled && c.gameObject.activeInHierarchy;
		}

		// The pair if the two touch; a solid contact also pushes the moving side(s) apart.
		static Pair Contact(Collider a, Collider b, Rigidbody ra, Rigidbody rb, bool trigger)
		{
			Shape sa = a.shape, sb = b.shape;
			if (Shape.Distance(sa, sb) > Touch)
			{
				return null;
			}
			// the contact is b's point nearest a's centre; the normal runs from there to a's centre, or from
			// centre to centre when a's centre is inside b
			Vector3 q = sb.Closest(sa.center), n = sa.center - q;
			Pair pair = new Pair { a = a, b = b, trigger = trigger, point = q };
			if (trigger)
			{
				return pair;
			}
			if (n.sqrMagnitude < 1e-8f)
			{
				n = sa.center - sb.center;
			}
			n = n.sqrMagnitude > 1e-8f ? n.normalized : Vector3.up;
			pair.normal = n;
			float depth = Vector3.Dot(sb.Support(n) - sa.Support(-n), n);
			bool movesA = !ra.isKinematic, movesB = rb != null && !rb.isKinematic;
			if (depth > 0)
			{
				float shareA = movesA && movesB ? 0.5f : 1;
				if (movesA)
				{
					ra.Separate(n, depth * shareA);
				}
				if (movesB)
				{
					rb.Separate(-n, depth * (1 - (movesA ? shareA : 0)));
				}
			}
			return pair;
		}

		static void Send(Pair pair, string when)
		{
			if (pair.a == null || pair.b == null)
			{
				return;
			}
			if (pair.trigger)
			{
				Deliver(pair.a, "OnTrigger" + when, pair.b);
				Deliver(pair.b, "OnTrigger" + when, pair.a);
				return;
			}
			Deliver(pair.a, "OnCollision" + when, Seen(pair.b, pair.normal, pair));
			Deliver(pair.b, "OnCollision" + when, Seen(pair.a, -pair.normal, pair));
		}

		static Collision Seen(Collider other, Vector3 normal, Pair pair)
		{
			ContactPoint contact = new ContactPoint { point = pair.point, normal = normal };
			return new Collision { collider = other, contacts = new[] { contact } };
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Deliver(Collider to, string message, object argument)
		{
			Rigidbody body = to.attachedRigidbody;
			to.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != to.gameObject)
			{
				body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
