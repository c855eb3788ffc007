// Stands in for Unity's engine (UnityEngine.Object): real: names, instance ids, the null semantics of destroyed
// objects, Instantiate as a deep copy of the object tree, Destroy at the end of the frame, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int lastId;
		int instanceId = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			// A destroyed object still gives its name here, where Unity throws a
			// MissingReferenceException when the name of a destroyed object is read.
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return objectName;
		}

		internal virtual void SetName(string value)
		{
			objectName = value;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			return (object)o != null ? this == o : other == null && !this;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.destroyed;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj)
			{
				Host.ScheduleDestroy(obj, Time.time + t);
			}
		}

		// Unity's older name of Destroy.
		public static void DestroyObject(Object obj, float t = 0f)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (obj)
			{
				// The allowDestroyingAssets argument is ignored here, so an asset is destroyed
				// like any other object, where Unity refuses to destroy an asset and logs an error
				// unless that argument is true.
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		// List.Remove compares with Equals, which holds every destroyed object equal: this compares references.
		internal static void RemoveExact<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
			{
				list.RemoveAt(i);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.objects)
			{
				if (!go.destroyed && go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go))
					{
						found.Add(go);
					}
					foreach (Component c in go.components)
					{
						if (type.IsInstanceOfType(c))
						{
							found.Add(c);
						}
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		// ---- Instantiate: a deep copy of the object tree ----

		public static Object Instantiate(Object original)
		{
			return Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, new Pose(position, rotation));
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, new Pose(position, rotation));
		}

		sealed class Pose
		{
			public Vector3 position;
			public Quaternion rotation;

			public Pose(Vector3 position, Quaternion rotation)
			{
				this.position = position;
				this.rotation = rotation;
			}
		}

		static Object Clone(Object original, Pose pose)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				// an asset (material, mesh, ...): a copy of its fields under a new id
				Object copy = (Object)NewInstance(original.GetType());
				// Every field is copied here, private and non-serialized ones too, even for an
				// object of a game's own type, where Unity's Instantiate copies only what its
				// serializer keeps.
				CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), true);
				copy.instanceId = ++lastId;
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(sourceGo, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
				{
					CopyFields(from, pair.Value, map, false);
				}
			}
			root.name = sourceGo.name + "(Clone)";
			Transform src = sourceGo.transform;
			Transform t = root.transform;
			if (pose != null)
			{
				t.position = pose.position;
				t.rotation = pose.rotation;
			}
			else
			{
				t.position = src.position;
				t.rotation = src.rotation;
			}
			Host.Register(root);
			if (root.activeInHierarchy)
			{
				root.Activate();
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			map[source] = copy;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfFlag = source.activeSelfFlag;
			Transform st = source.transform, ct = copy.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component cc = copy.AttachNew(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)cc).enabledFlag = b.enabledFlag;
				}
				map[c] = cc;
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParentQuiet(ct);
			}
			return copy;
		}

		// Engine types copy all their state; game scripts copy their serialized fields, as Unity's serializer does.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = all || t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine || IsSerialized(f))
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map, engine, 0));
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				// A list of lists or of arrays counts as serialized here, as does an array of
				// arrays through the check above, where Unity's serializer keeps no nested
				// collection.
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.Assembly == typeof(Object).Assembly)
			{
				// the engine's structs and plain classes (AnimationCurve, ...), not its coroutine helpers
				return !t.IsAbstract && !typeof(YieldInstruction).IsAssignableFrom(t) && !typeof(IEnumerator).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		// with its constructor if it has one without parameters, as Unity's serializer does
		internal static object NewInstance(Type t)
		{
			return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Unity's serializer stops at a depth of 7: this also ends reference cycles between plain classes.
		static object CopyValue(object value, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (depth > 7)
			{
				return engine ? value : null;
			}
			Type t = value.GetType();
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, engine, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map, engine, depth + 1));
				}
				return copy;
			}
			// An engine component's own state kept in a dictionary (an Animator's parameters, ...) is copied too.
			if (engine && value is IDictionary && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)value)
				{
					copy[e.Key] = CopyValue(e.Value, map, engine, depth + 1);
				}
				return copy;
			}
			bool engineType = t.Assembly == typeof(Object).Assembly;
			if (engineType ? t.IsValueType || !IsSerializable(t) : engine || !IsSerializable(t))
			{
				return value;
			}
			object plain = NewInstance(t);
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType || IsSerialized(f))
					{
						f.SetValue(plain, CopyValue(f.GetValue(value), map, engineType, depth + 1));
					}
				}
			}
			return plain;
		}
	}
}
