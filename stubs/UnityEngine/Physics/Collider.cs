// Stands in for Unity's engine (UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider): real:
// each collider is a world-space box, sphere or capsule made from its transform (position, rotation, lossy
// scale) and its own center/size/radius/height/direction; Physics finds and tests them.
namespace UnityEngine
{
	public abstract partial class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return shape.Bounds(); }
		}

		// The world shape, made again only when the transform's world pose or the collider's own values changed.
		Shape cachedShape;
		long cachedStamp = -1;

		internal Shape shape
		{
			get
			{
				long now = transform.worldStamp;
				if (ValuesChanged() || now != cachedStamp)
				{
					cachedShape = MakeShape();
					cachedStamp = now;
				}
				return cachedShape;
			}
		}

		internal abstract Shape MakeShape();

		// True (and remembered) when the collider's own values differ from those its shape was made with.
		internal abstract bool ValuesChanged();

		internal static float MaxAbs(float a, float b)
		{
			return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		Vector3 shapeCenter, shapeSize;

		internal override bool ValuesChanged()
		{
			bool changed = !center.Equals(shapeCenter) || !size.Equals(shapeSize);
			shapeCenter = center;
			shapeSize = size;
			return changed;
		}

		internal override Shape MakeShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape.Box(transform.TransformPoint(center), transform.rotation,
				new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), size.z * Mathf.Abs(s.z)) * 0.5f);
		}
	}

	public partial class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		Vector3 shapeCenter;
		float shapeRadius = -1;

		internal override bool ValuesChanged()
		{
			bool changed = !center.Equals(shapeCenter) || radius != shapeRadius;
			shapeCenter = center;
			shapeRadius = radius;
			return changed;
		}

		internal override Shape MakeShape()
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			return Shape.Capsule(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
		}
	}

	public partial class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2;
		public int direction = 1;	// 0: X, 1: Y, 2: Z
		Vector3 shapeCenter;
		float shapeRadius = -1, shapeHeight;
		int shapeDirection;

		internal override bool ValuesChanged()
		{
			bool changed = !center.Equals(shapeCenter) || radius != shapeRadius || height != shapeHeight || direction != shapeDirection;
			shapeCenter = center;
			shapeRadius = radius;
			shapeHeight = height;
			shapeDirection = direction;
			return changed;
		}

		internal override Shape MakeShape()
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
			float along = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
			float across = direction == 0 ? MaxAbs(s.y, s.z) : direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y);
			float r = radius * across, half = Mathf.Max(height * Mathf.Abs(along) * 0.5f - r, 0);
			axis = transform.rotation * axis * half;
			return Shape.Capsule(c - axis, c + axis, r);
		}
	}
}
