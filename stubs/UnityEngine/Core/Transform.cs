// Stands in for Unity's engine (UnityEngine.Transform): real: the hierarchy, local and world poses, space
// conversions and moves. The world scale (lossyScale) is the product of the local scales, as for unrotated parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public partial class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		internal Vector3 localPositionValue = V(0, 0, 0);
		internal Quaternion localRotationValue = new Quaternion { w = 1 };
		internal Vector3 localScaleValue = V(1, 1, 1);

		internal Transform()
		{
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 position = this.position, scale = lossyScale;
			Quaternion rotation = this.rotation;
			bool wasActive = gameObject.activeInHierarchy;
			SetParentQuiet(parent);
			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
				Vector3 parentScale = parent != null ? parent.lossyScale : V(1, 1, 1);
				localScaleValue = V(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
			}
			if (!wasActive && gameObject.activeInHierarchy)
			{
				gameObject.Activate();
			}
			else if (wasActive && !gameObject.activeInHierarchy)
			{
				gameObject.Deactivate();
			}
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		// Moves this transform under another one, keeping the local pose and sending no message.
		internal void SetParentQuiet(Transform parent)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = parent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
				{
					t = t.parentTransform;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		// ---- pose ----

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position
		{
			get { return parentTransform != null ? parentTransform.TransformPoint(localPositionValue) : localPositionValue; }
			set { localPositionValue = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform != null ? Mul(parentTransform.rotation, localRotationValue) : localRotationValue; }
			set { localRotationValue = parentTransform != null ? Mul(Inv(parentTransform.rotation), value) : value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform != null ? Scale(parentTransform.lossyScale, localScaleValue) : localScaleValue; }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = Add(localPositionValue, Rot(localRotationValue, Scale(localScaleValue, position)));
			return parentTransform != null ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = parentTransform != null ? parentTransform.InverseTransformPoint(position) : position;
			p = Rot(Inv(localRotationValue), Sub(p, localPositionValue));
			return V(Divide(p.x, localScaleValue.x), Divide(p.y, localScaleValue.y), Divide(p.z, localScaleValue.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return Rot(rotation, direction);
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Rot(Inv(rotation), direction);
		}

		// interim maths until the maths part lands
		static Vector3 V(float x, float y, float z) { return new Vector3 { x = x, y = y, z = z }; }
		static Vector3 Add(Vector3 a, Vector3 b) { return V(a.x + b.x, a.y + b.y, a.z + b.z); }
		static Vector3 Sub(Vector3 a, Vector3 b) { return V(a.x - b.x, a.y - b.y, a.z - b.z); }
		static Vector3 Scale(Vector3 a, Vector3 b) { return V(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Quaternion Inv(Quaternion q) { return new Quaternion { x = -q.x, y = -q.y, z = -q.z, w = q.w }; }
		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion { w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z, x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x, z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w };
		}
		static Vector3 Rot(Quaternion q, Vector3 v)
		{
			Quaternion r = Mul(Mul(q, new Quaternion { x = v.x, y = v.y, z = v.z }), Inv(q));
			return V(r.x, r.y, r.z);
		}
	}
}
