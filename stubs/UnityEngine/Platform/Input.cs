// Stands in for Unity's engine (UnityEngine.Input, Touch, TouchPhase): real: key, mouse and typed-text state that a
// driver (the host, the tests) sets between frames; BeginFrame, called by the player loop at the start of each frame,
// takes that state for the frame and works out the Down/Up edges against the frame before; those edges and the typed
// text are also the frame's GUI events. There are no touches and no joysticks that Input names (Rewired has the pads).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static partial class Input
	{
		// Held state with edges: the driver sets what is held, BeginFrame moves it on.
		private class Edges<T>
		{
			public readonly HashSet<T> driver = new HashSet<T>();
			public HashSet<T> now = new HashSet<T>();
			public HashSet<T> before = new HashSet<T>();

			public void Set(T id, bool held)
			{
				if (held)
					driver.Add(id);
				else
					driver.Remove(id);
			}

			public void Step()
			{
				HashSet<T> old = before;
				before = now;
				now = old;
				now.Clear();
				now.UnionWith(driver);
			}

			public bool Held(T id) { return now.Contains(id); }
			public bool Down(T id) { return now.Contains(id) && !before.Contains(id); }
			public bool Up(T id) { return !now.Contains(id) && before.Contains(id); }

			public bool AnyDown()
			{
				foreach (T id in now)
					if (!before.Contains(id))
						return true;
				return false;
			}
		}

		private static readonly Edges<KeyCode> keys = new Edges<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly StringBuilder typed = new StringBuilder();
		private static Vector3 driverMouse, lastMouse, mouseBefore;

		// ---- Driver API: the host and the tests call these between frames; the next BeginFrame takes them. ----

		public static void SetKey(KeyCode key, bool held) { keys.Set(key, held); }

		public static void SetMousePosition(Vector3 position) { driverMouse = position; }

		// Text typed before the next frame: it becomes that frame's inputString.
		public static void AddInputString(string text) { typed.Append(text); }

		// Called by the player loop at the start of each frame: takes the state the driver fed in for this frame.
		internal static void BeginFrame()
		{
			keys.Step();
			inputString = typed.ToString();
			typed.Clear();
			Vector3 last = mouseBefore = lastMouse;
			mousePosition = lastMouse = driverMouse;
			axes.Clear();
			axes["Mouse X"] = (mousePosition.x - last.x) * 0.1f;
			axes["Mouse Y"] = (mousePosition.y - last.y) * 0.1f;
		}

		// ---- What the game reads ----

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get; private set; } = "";
		public static Touch[] touches { get; } = new Touch[0];

		public static bool anyKeyDown { get { return keys.AnyDown(); } }

		public static bool GetKey(KeyCode key) { return keys.Held(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Down(key); }
		public static bool GetKeyUp(KeyCode key) { return keys.Up(key); }
		public static bool GetKeyDown(string name) { return keys.Down(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return keys.Held(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return keys.Down(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return keys.Up(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static string[] GetJoystickNames() { return new string[0]; }

		// The pointer in GUI coordinates (from the top left).
		internal static Vector2 GUIMouse()
		{
			return new Vector2(mousePosition.x, Screen.height - mousePosition.y);
		}

		// The GUI events of this frame: the mouse moved with a button held, the mouse buttons and keys gone down, the
		// typed text, then the buttons and keys gone up.
		internal static List<Event> GUIEvents()
		{
			List<Event> events = new List<Event>();
			for (KeyCode b = KeyCode.Mouse0; b <= KeyCode.Mouse6; b++)
			{
				if (keys.now.Contains(b) && keys.before.Contains(b) && mousePosition != mouseBefore)
				{
					Event drag = GUIEvent(EventType.MouseDrag);
					drag.button = b - KeyCode.Mouse0;
					drag.delta = new Vector2(mousePosition.x - mouseBefore.x, mouseBefore.y - mousePosition.y);
					events.Add(drag);
					break;
				}
			}
			foreach (bool down in new[] { true, false })
			{
				foreach (KeyCode key in down ? keys.now : keys.before)
				{
					if ((down ? keys.before : keys.now).Contains(key))
						continue;
					bool mouse = key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
					Event e = GUIEvent(mouse ? (down ? EventType.MouseDown : EventType.MouseUp) : (down ? EventType.KeyDown : EventType.KeyUp));
					if (mouse)
					{
						e.button = key - KeyCode.Mouse0;
						e.clickCount = 1;
					}
					else
						e.keyCode = key;
					events.Add(e);
				}
				if (down && inputString.Length > 0)
				{
					Event e = GUIEvent(EventType.KeyDown);
					e.typed = inputString;
					e.character = inputString[0];
					events.Add(e);
				}
			}
			return events;
		}

		private static Event GUIEvent(EventType type)
		{
			return new Event
			{
				type = type, screenPosition = GUIMouse(),
				shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift),
				control = GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl),
				alt = GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt),
				command = GetKey(KeyCode.LeftCommand) || GetKey(KeyCode.RightCommand)
			};
		}

		private static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>
		{
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "left ctrl", KeyCode.LeftControl }, { "right ctrl", KeyCode.RightControl },
			{ "left cmd", KeyCode.LeftCommand }, { "right cmd", KeyCode.RightCommand }, { "enter", KeyCode.KeypadEnter },
			{ "[.]", KeyCode.KeypadPeriod }, { "[/]", KeyCode.KeypadDivide }, { "[*]", KeyCode.KeypadMultiply },
			{ "[-]", KeyCode.KeypadMinus }, { "[+]", KeyCode.KeypadPlus }, { "[=]", KeyCode.KeypadEquals }
		};

		// Unity's key names: "a", "1", "space", "left shift", "page up", "[1]", "mouse 0", "joystick 1 button 2", ...
		private static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			KeyCode key;
			if (n.Length == 1 && n[0] > ' ' && n[0] < 127)
				return (KeyCode)n[0];
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1]))
				return KeyCode.Keypad0 + (n[1] - '0');
			if (keyNames.TryGetValue(n, out key))
				return key;
			n = n.Replace(" ", "");
			if (n.Length > 0 && !char.IsDigit(n[0]) && Enum.TryParse(n, true, out key))
				return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
