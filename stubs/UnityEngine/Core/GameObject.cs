// Stands in for Unity's engine (UnityEngine.GameObject): real: components, active state, tags, layers, find and
// messages. An asset (a prefab that Resources loads, Host.CreateAsset) sits outside the scene and gets no messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Mimics Unity's GameObject: an object owns its Transform and a list of components, and is
	/// registered with Host unless built with register false. SetActive compares activeInHierarchy
	/// before and after the flag changes, then Activate walks down the tree sending Awake once and
	/// enabling each enabled script, or Deactivate disables scripts and stops their coroutines.
	/// Lookups walk the same tree and its parents, honouring active flags. DestroyNow deactivates
	/// the object, destroys its children first, retires its components and detaches it.
	/// </summary>
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool asset;
		internal bool keepOnLoad;
		internal bool registered;
		readonly Transform transformComponent;
		string tagValue = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			transformComponent = new Transform();
			transformComponent.owner = this;
			this.components.Add(transformComponent);
			if (register)
			{
				Host.Register(this);
			}
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return tagValue; }
			// Any string is stored here, whereas Unity throws for a tag that is not defined in its
			// tag manager.
			set { tagValue = value; }
		}

		public bool CompareTag(string tag)
		{
			return tagValue == tag;
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get { return ActiveChain && !transformComponent.root.gameObject.asset; }
		}

		// active by its own flag and its parents' flags, in the scene or in an asset
		internal bool ActiveChain
		{
			get
			{
				Transform p = transformComponent.parent;
				return activeSelfFlag && (p == null || p.gameObject.ActiveChain);
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (!was && activeInHierarchy)
			{
				Activate();
			}
			else if (was && !activeInHierarchy)
			{
				Deactivate();
			}
		}

		// Awake and OnEnable for this object and its children, as they become active in the scene.
		internal void Activate()
		{
			if (destroyed || !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed)
				{
					Wake(c);
				}
			}
			foreach (Transform child in transformComponent.children.ToArray())
			{
				if (activeInHierarchy)
				{
					child.gameObject.Activate();
				}
			}
		}

		// Awake once, then OnEnable, for a component of this object, active in the scene.
		void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Host.Send(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b == null)
			{
				Host.Send(c, "OnEnable");
			}
			else if (b.enabledFlag && !b.running && !b.destroyed && activeInHierarchy)
			{
				Host.Enable(b);
			}
		}

		internal void Deactivate()
		{
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null)
				{
					if (c.awoken)
					{
						Host.Send(c, "OnDisable");
					}
				}
				else if (b.running)
				{
					Host.Disable(b);
				}
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null)
				{
					m.StopAllCoroutines();
				}
			}
			foreach (Transform child in transformComponent.children.ToArray())
			{
				if (child.gameObject.activeSelfFlag)
				{
					child.gameObject.Deactivate();
				}
			}
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = AttachNew(componentType);
			if (activeInHierarchy)
			{
				Wake(c);
			}
			return c;
		}

		internal Component AttachNew(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			if (registered)
			{
				Host.components.Add(c);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			return components.Find(c => c.GetType().Name == type);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			Collect(found, false, false);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Array.FindAll(GetComponentsInChildren<Component>(includeInactive), c => type.IsInstanceOfType(c));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			if (includeInactive || ActiveChain)
			{
				Collect(found, true, includeInactive);
			}
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool children, bool includeInactive)
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			if (children)
			{
				foreach (Transform child in transformComponent.children)
				{
					if (includeInactive || child.gameObject.activeSelfFlag)
					{
						child.gameObject.Collect(found, true, includeInactive);
					}
				}
			}
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transformComponent; t != null; t = t.parent)
			{
				Component c = t.gameObject.ActiveChain ? t.gameObject.GetComponent(type) : null;
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = transformComponent; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.ActiveChain)
				{
					t.gameObject.Collect(found, false, false);
				}
			}
			return found.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(new[] { this }, methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> tree = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>())
			{
				tree.Add(t.gameObject);
			}
			Deliver(tree, methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		// Calls the method on every script of the active objects, disabled scripts too, as Unity does.
		static void Deliver(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed && Host.Find(c.GetType(), methodName, value) != null)
					{
						received = true;
						Host.Call(c, methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Host.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Host.objects)
			{
				if (!go.destroyed && go.activeInHierarchy && go.name == path[0])
				{
					if (path.Length == 1)
					{
						return go;
					}
					Transform t = go.transform.Find(path[1]);
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			// a plane or a quad would have a MeshCollider, which this engine has not
			Type collider = type == PrimitiveType.Cube ? typeof(BoxCollider) : type == PrimitiveType.Sphere ? typeof(SphereCollider) : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? typeof(CapsuleCollider) : null;
			if (collider != null)
			{
				go.AddComponent(collider);
			}
			// as in Unity, the primitive is drawn with the default material
			renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
			return go;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			if (activeInHierarchy)
			{
				Deactivate();
			}
			foreach (Transform child in transformComponent.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component c in components.ToArray())
			{
				Host.Retire(c);
			}
			transformComponent.SetParentQuiet(null);
			destroyed = true;
		}
	}
}
