// Stands in for Unity's engine (UnityEngine.RaycastHit, ContactPoint, Collision, QueryTriggerInteraction): real:
// what Physics' queries and contacts report.
namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Collider collider { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.attachedRigidbody : null; }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;	// points from the other collider towards this one
	}

	// A contact as one side sees it: collider and the rest name the other side.
	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }

		/// <summary>
		/// Always the collider's object; Unity prefers an attached rigidbody's.
		/// </summary>
		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}
	}
}
