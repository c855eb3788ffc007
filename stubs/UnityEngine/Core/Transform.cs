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
		Vector3 localPositionField = Vector3.zero;
		Quaternion localRotationField = Quaternion.identity;
		Vector3 localScaleField = Vector3.one;

		// Every change of a local pose or a parent takes a new stamp, larger than all before: a world pose changed when
		// the largest stamp along the parents did (Physics keeps the colliders' shapes while it stays).
		static long changes;
		long stamp;

		internal long worldStamp
		{
			get
			{
				long s = stamp;
				for (Transform t = parentTransform; t != null; t = t.parentTransform)
					s = s > t.stamp ? s : t.stamp;
				return s;
			}
		}

		internal Transform()
		{
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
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
				Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
				localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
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
				RemoveExact(parentTransform.children, this);
			}
			parentTransform = parent;
			stamp = ++changes;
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
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws a UnityException for a child out of bounds.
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
			// A snapshot of the children is enumerated here, so children moved or added during the
			// loop do not change it, where Unity's enumerator reads the live child list by index.
			return children.ToArray().GetEnumerator();
		}

		// ---- pose ----

		public Vector3 localPosition
		{
			get { return localPositionField; }
			set { localPositionField = value; stamp = ++changes; }
		}

		public Quaternion localRotation
		{
			get { return localRotationField; }
			set { localRotationField = value; stamp = ++changes; }
		}

		public Vector3 localScale
		{
			get { return localScaleField; }
			set { localScaleField = value; stamp = ++changes; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform != null ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentTransform != null ? parentTransform.localToWorldMatrix * local : local;
			}
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, position);
			return parentTransform != null ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = parentTransform != null ? parentTransform.InverseTransformPoint(position) : position;
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		// ---- moves ----

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Turn(Quaternion.Euler(eulers), relativeTo);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Turn(Quaternion.Euler(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
		}

		void Turn(Quaternion turn, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * turn;
			}
			else
			{
				rotation = turn * rotation;
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}
	}
}
