// Stands in for Unity's engine: the player loop. Host.RunFrame() runs one frame (input, network, Start, FixedUpdate
// and physics, Update, coroutines, LateUpdate, OnGUI (GUIPass.cs), end-of-frame coroutines, destroys, scene
// loads, time) for the start and the tests to drive. Messages are found by name, private ones too, as Unity does;
// an exception in one script's message is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Host
	{
		// Length of one frame in seconds (unscaled): Time advances by it each frame.
		public static float frameLength = 1f / 60f;

		// Builds the objects of a scene when SceneManager.LoadScene loads it (set by the start).
		public static Action<string> sceneBuilder;

		// every GameObject and component made outside an asset; destroyed ones leave at the end of the frame
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static bool removed;

		public static void RunFrame()
		{
			Input.BeginFrame();
			Time.BeginFrame();
			Networking.NetworkServer.Poll();
			Networking.NetworkClient.PollAll();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Physics.FixedStep(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			RunStarts();
			Broadcast("Update");
			Coroutine.Run(Coroutine.Phase.Update);
			Broadcast("LateUpdate");
			GUIPass.Run();
			Coroutine.Run(Coroutine.Phase.EndOfFrame);
			RunDestroys();
			SceneManagement.SceneManager.LoadPending();
			Time.EndFrame();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame();
			}
		}

		// Empties the world for a test: every object goes without messages, and Time starts again.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
			}
			foreach (Component c in components)
			{
				c.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			pendingStart.Clear();
			pendingDestroy.Clear();
			Coroutine.all.Clear();
			GUIPass.Reset();
			Time.Reset();
		}

		// A prefab: an object outside the scene that gets no messages until Instantiate copies it.
		public static GameObject CreateAsset(string name)
		{
			GameObject go = new GameObject(name, false);
			go.asset = true;
			return go;
		}

		// Sends a message to every script of every active object (OnApplicationQuit, OnApplicationFocus, ...).

		// ---- registry ----

		internal static void Register(GameObject root)
		{
			root.registered = true;
			objects.Add(root);
			components.AddRange(root.components);
			foreach (Transform child in root.transform.children)
			{
				Register(child.gameObject);
			}
		}

		internal static void Enable(Behaviour b)
		{
			b.running = true;
			Send(b, "OnEnable");
			if (!b.started)
			{
				pendingStart.Add(b);
			}
		}

		internal static void Disable(Behaviour b)
		{
			b.running = false;
			Send(b, "OnDisable");
		}

		// The end of a component: OnDisable, OnDestroy if it woke, its coroutines stop.
		internal static void Retire(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.running)
			{
				Disable(b);
			}
			MonoBehaviour m = c as MonoBehaviour;
			if (m != null)
			{
				m.StopAllCoroutines();
			}
			if (c.awoken)
			{
				Send(c, "OnDestroy");
			}
			c.destroyed = true;
			removed = true;
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));
		}

		static void RunDestroys()
		{
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				KeyValuePair<Object, float> entry = pendingDestroy[i];
				if (entry.Value <= Time.frameTime)
				{
					pendingDestroy.RemoveAt(i--);
					if (entry.Key)
					{
						entry.Key.DestroyNow();
					}
				}
			}
			if (removed)
			{
				removed = false;
				objects.RemoveAll(go => go.destroyed);
				components.RemoveAll(c => c.destroyed);
			}
		}

		// Destroys every root object of the scene that is not kept by DontDestroyOnLoad.
		internal static void UnloadScene()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.asset)
				{
					go.DestroyNow();
				}
			}
			RunDestroys();
		}

		// ---- the loop ----

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				Behaviour[] batch = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (Behaviour b in batch)
				{
					if (b.running && !b.started && !b.destroyed)
					{
						b.started = true;
						IEnumerator routine = Send(b, "Start") as IEnumerator;
						if (routine != null && b is MonoBehaviour)
						{
							((MonoBehaviour)b).StartCoroutine(routine);
						}
					}
				}
			}
		}

		// Newest scripts first: a level's scripts run before the boot scene's managers (the easings, the console), whose
		// callbacks may end them, as the game expects (Unity sets no order between scripts of one execution order).
		static void Broadcast(string message)
		{
			Component[] all = components.ToArray();
			for (int i = all.Length - 1; i >= 0; i--)
			{
				Component c = all[i];
				Behaviour b = c as Behaviour;
				if (b != null && b.running && b.started && !b.destroyed)
				{
					Send(b, message);
				}
			}
		}

		// ---- messages by name ----

		// The instance method of that name with no parameter or one that takes the value, private ones too.
		internal static MethodInfo Find(Type type, string name, object value)
		{
			(Type, string, Type) key = (type, name, value?.GetType());
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			MethodInfo fallback = null;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] ps = m.GetParameters();
					bool takesValue = ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value));
					if (ps.Length == 0 && value == null || takesValue && value != null)
					{
						found = m;
						break;
					}
					if (ps.Length == 0 || takesValue)
					{
						fallback = fallback ?? m;
					}
				}
			}
			found = found ?? fallback;
			methods[key] = found;
			return found;
		}

		// Calls a lifecycle message if the component has it.
		internal static object Send(Component c, string message)
		{
			return Call(c, message, null);
		}

		internal static object Call(Component c, string name, object value)
		{
			MethodInfo m = Find(c.GetType(), name, value);
			if (m == null)
			{
				return null;
			}
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
				return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		internal static void LogError(object message)
		{
			Debug.LogError(message);
		}

		internal static void LogException(Exception e)
		{
			Debug.LogException(e);
		}
	}
}
