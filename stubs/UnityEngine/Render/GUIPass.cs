// Stands in for Unity's engine: the immediate-mode GUI's passes, what the player loop does for OnGUI. Each frame,
// after LateUpdate, every running script's OnGUI is called for each input event of the frame (a mouse button going
// down or up, a key going down or up, the frame's typed text as one KeyDown), each after a Layout event, then for
// Layout and Repaint. GUI.Window's function runs once the script's OnGUI is over, inside the window. Nothing is
// drawn: GUILayout places its controls one after the other in their groups (no flexible space; a scroll view shows all
// it holds, unscrolled), and the Repaint pass records the windows, labels, buttons, toggles and text fields it meets (`shown`), which the host
// reads and clicks as a player would. A mouse event goes to the front window under the pointer (only to the modal
// window while one is open), else to the controls outside windows; a click brings its window to the front, a drag
// from where GUI.DragWindow allows moves it. A button is pressed by the mouse going down and up on it. A click in a text field gives it the keyboard with its text
// selected (GUI.FocusControl too); typed text replaces the selection or goes at the end, Backspace takes the last
// character.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A control of the last frame, as the host sees it.
	public sealed class GUIControl
	{
		public string kind;     // "window", "label", "button", "toggle", "field"
		public int window;      // the id of the window it is in, GUIPass.NoWindow outside windows
		public string text;     // its text (a window's title)
		public string image;    // the name of its picture, if it has one
		public string tip;      // its tooltip
		public Rect rect;       // where it is on screen, in GUI coordinates (from the top left, y down)
		public bool on;         // a toggle set, a toolbar's chosen cell, a text field holding the keyboard
	}

	public static class GUIPass
	{
		public const int NoWindow = int.MinValue;
		const int Blocked = int.MinValue + 1;
		const float Spacing = 2f;

		sealed class Group
		{
			public float x, y, width, cursor, extent;
			public float fixedWidth = -1f, fixedHeight = -1f;
			public bool horizontal;
			public bool area;
		}

		struct Seen
		{
			public int id;
			public Rect area;
			public bool modal;
		}

		// the controls of the last frame's Repaint, in the order they were met
		public static List<GUIControl> shown = new List<GUIControl>();
		static List<GUIControl> recording = new List<GUIControl>();
		static List<Seen> seenWindows = new List<Seen>(), seeing = new List<Seen>();
		static readonly List<int> zOrder = new List<int>();

		// the pass under way
		static Event evt = new Event();
		static int target = NoWindow;
		static int window = NoWindow;
		static object owner;
		static int index;
		internal static Vector2 origin;
		static Stack<Vector2> origins = new Stack<Vector2>();
		static Stack<Group> groups = new Stack<Group>();
		static Rect lastRect, windowArea;
		static bool tookKeyboard;

		static (object, int) hot, keyboard;
		static bool selectAll;
		static string focusName, nextName;

		// ---- the player loop's part ----

		internal static void Run()
		{
			List<Behaviour> scripts = new List<Behaviour>();
			foreach (Component c in Host.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b is MonoBehaviour && b.running && b.started && !b.destroyed && Host.Find(b.GetType(), "OnGUI", null) != null)
				{
					scripts.Add(b);
				}
			}
			if (scripts.Count == 0)
			{
				shown = new List<GUIControl>();
				seenWindows.Clear();
				return;
			}
			foreach (Event e in Input.GUIEvents())
			{
				Pass(scripts, new Event { type = EventType.Layout, screenPosition = e.screenPosition });
				Pass(scripts, e);
			}
			Vector2 mouse = Input.GUIMouse();
			Pass(scripts, new Event { type = EventType.Layout, screenPosition = mouse });
			recording = new List<GUIControl>();
			seeing = new List<Seen>();
			Pass(scripts, new Event { type = EventType.Repaint, screenPosition = mouse });
			shown = recording;
			seenWindows = seeing;
			zOrder.RemoveAll(id => !seenWindows.Exists(s => s.id == id));
		}

		static void Pass(List<Behaviour> scripts, Event e)
		{
			evt = e;
			Event.current = e;
			target = e.type == EventType.MouseDown || e.type == EventType.MouseUp ? HitTest(e.screenPosition) : NoWindow;
			tookKeyboard = false;
			foreach (Behaviour b in scripts)
			{
				if (!b.running || b.destroyed)
				{
					continue;
				}
				GUI.Reset();
				window = NoWindow;
				owner = b;
				index = 0;
				origin = Vector2.zero;
				origins.Clear();
				groups.Clear();
				Host.Send(b, "OnGUI");
				RunWindows();
			}
			if (e.type == EventType.MouseDown && !tookKeyboard)
			{
				keyboard = default((object, int));
			}
			origin = Vector2.zero;
		}

		// The window that takes a mouse event at this point, from what the last frame showed.
		static int HitTest(Vector2 point)
		{
			for (int i = seenWindows.Count - 1; i >= 0; i--)
			{
				if (seenWindows[i].modal)
				{
					return seenWindows[i].area.Contains(point) ? seenWindows[i].id : Blocked;
				}
			}
			for (int i = zOrder.Count - 1; i >= 0; i--)
			{
				foreach (Seen s in seenWindows)
				{
					if (s.id == zOrder[i] && s.area.Contains(point))
					{
						return s.id;
					}
				}
			}
			return NoWindow;
		}

		public static void BringToFront(int id)
		{
			zOrder.Remove(id);
			zOrder.Add(id);
		}

		// The shown controls with that text (or picture name), front window first, then the rest; in each, buttons first.
		public static List<GUIControl> Find(string text)
		{
			List<GUIControl> found = new List<GUIControl>();
			foreach (GUIControl c in shown)
			{
				if (c.kind != "window" && (string.Equals((c.text ?? "").Trim(), text, StringComparison.OrdinalIgnoreCase) || string.Equals(c.image, text, StringComparison.OrdinalIgnoreCase)))
				{
					found.Add(c);
				}
			}
			found.Sort((a, b) => Depth(b.window) != Depth(a.window) ? Depth(b.window).CompareTo(Depth(a.window)) : Rank(a).CompareTo(Rank(b)));
			return found;
		}

		// Buttons and toggles before labels, labels before text fields.
		static int Rank(GUIControl c)
		{
			return c.kind == "field" ? 2 : c.kind == "label" ? 1 : 0;
		}

		// How far to the front a window is: the modal window first, then the z order, then the screen.
		static int Depth(int id)
		{
			foreach (Seen s in seenWindows)
			{
				if (s.id == id && s.modal)
				{
					return int.MaxValue;
				}
			}
			return zOrder.IndexOf(id);
		}

		internal static void Reset()
		{
			shown = new List<GUIControl>();
			seenWindows.Clear();
			zOrder.Clear();
			dragged.Clear();
			hot = keyboard = default((object, int));
			focusName = nextName = null;
			evt = new Event();
			Event.current = evt;
		}

		// ---- windows and groups ----

		// A window asked for by GUI.Window: its function runs once the script's OnGUI is over, with the look the
		// GUI had when it was asked for.
		sealed class Pending
		{
			public int id;
			public Rect rect;
			public GUI.WindowFunction func;
			public string title;
			public bool modal;
			public GUISkin skin;
			public Color color, backgroundColor;
			public bool enabled;
		}

		static readonly List<Pending> pending = new List<Pending>();
		static readonly Dictionary<int, Vector2> dragged = new Dictionary<int, Vector2>();

		internal static Rect Window(int id, Rect rect, GUI.WindowFunction func, string title, bool modal)
		{
			if (!zOrder.Contains(id))
			{
				zOrder.Add(id);
			}
			if (evt.type == EventType.MouseDown && target == id)
			{
				BringToFront(id);
			}
			Vector2 moved;
			if (dragged.TryGetValue(id, out moved))
			{
				rect.position += moved;
				dragged.Remove(id);
			}
			pending.Add(new Pending { id = id, rect = rect, func = func, title = title, modal = modal, skin = GUI.skin, color = GUI.color, backgroundColor = GUI.backgroundColor, enabled = GUI.enabled });
			return rect;
		}

		static void RunWindows()
		{
			while (pending.Count > 0)
			{
				Pending w = pending[0];
				pending.RemoveAt(0);
				GUI.skin = w.skin;
				GUI.color = w.color;
				GUI.backgroundColor = w.backgroundColor;
				GUI.enabled = w.enabled;
				window = w.id;
				owner = w.id;
				index = 0;
				origin = Vector2.zero;
				Record("window", w.title, null, "", w.rect, false, w.id);
				origin = w.rect.position;
				origins.Clear();
				groups.Clear();
				groups.Push(new Group { x = 6f, y = 20f, width = w.rect.width - 12f, area = true });
				windowArea = w.rect;
				try
				{
					w.func(w.id);
				}
				catch (Exception e)
				{
					Host.LogException(e);
				}
				if (evt.type == EventType.Repaint)
				{
					seeing.Add(new Seen { id = w.id, area = windowArea, modal = w.modal });
				}
			}
		}

		// The window being drawn follows the mouse dragged from this part of it (where no control took the click).
		internal static void DragWindow(Rect area)
		{
			(object, int) key = (window, -1);
			if (window == NoWindow)
			{
				return;
			}
			if (Reaches() && evt.type == EventType.MouseDown && area.Contains(evt.mousePosition))
			{
				hot = key;
				evt.Use();
			}
			else if (hot.Equals(key) && evt.type == EventType.MouseDrag)
			{
				Vector2 moved;
				dragged.TryGetValue(window, out moved);
				dragged[window] = moved + evt.delta;
				evt.Use();
			}
			else if (hot.Equals(key) && evt.type == EventType.MouseUp)
			{
				hot = default((object, int));
				evt.Use();
			}
		}

		internal static void PushOrigin(Vector2 offset)
		{
			origins.Push(origin);
			origin += offset;
		}

		internal static void PopOrigin()
		{
			if (origins.Count > 0)
			{
				origin = origins.Pop();
			}
		}

		static Group Top
		{
			get
			{
				if (groups.Count == 0)
				{
					groups.Push(new Group { width = Screen.width, area = true });
				}
				return groups.Peek();
			}
		}

		internal static void BeginArea(Rect rect)
		{
			PushOrigin(rect.position);
			groups.Push(new Group { width = rect.width, area = true });
		}

		internal static void EndArea()
		{
			if (groups.Count > 0 && groups.Peek().area)
			{
				groups.Pop();
			}
			PopOrigin();
		}

		internal static void BeginGroup(bool horizontal, GUILayoutOption[] options)
		{
			Group parent = Top;
			Group g = new Group { horizontal = horizontal };
			g.x = parent.horizontal ? parent.x + parent.cursor : parent.x;
			g.y = parent.horizontal ? parent.y : parent.y + parent.cursor;
			g.width = parent.horizontal ? Mathf.Max(parent.width - parent.cursor, 0f) : parent.width;
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
			{
				if (o.kind == GUILayoutOption.Kind.Width)
				{
					g.width = g.fixedWidth = o.value;
				}
				else if (o.kind == GUILayoutOption.Kind.Height)
				{
					g.fixedHeight = o.value;
				}
			}
			groups.Push(g);
		}

		internal static void EndGroup()
		{
			if (groups.Count == 0 || groups.Peek().area)
			{
				return;
			}
			Group g = groups.Pop();
			float used = Mathf.Max(g.cursor - Spacing, 0f);
			float width = g.fixedWidth >= 0f ? g.fixedWidth : Top.horizontal ? (g.horizontal ? used : g.extent) : g.width;
			float height = g.fixedHeight >= 0f ? g.fixedHeight : g.horizontal ? g.extent : used;
			Place(width, height, null, false);
		}

		// The next place in the current layout group for a control of this size.
		internal static Rect Place(float width, float height, GUILayoutOption[] options, bool stretch)
		{
			Group g = Top;
			bool fixedWidth = false;
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
			{
				switch (o.kind)
				{
					case GUILayoutOption.Kind.Width: width = o.value; fixedWidth = true; break;
					case GUILayoutOption.Kind.Height: height = o.value; break;
					case GUILayoutOption.Kind.MinWidth: width = Mathf.Max(width, o.value); break;
					case GUILayoutOption.Kind.MaxHeight: height = Mathf.Min(height, o.value); break;
					case GUILayoutOption.Kind.ExpandWidth: stretch = o.value != 0f; break;
				}
			}
			if (stretch && !fixedWidth && !g.horizontal)
			{
				width = Mathf.Max(width, g.width);
			}
			Rect r = g.horizontal ? new Rect(g.x + g.cursor, g.y, width, height) : new Rect(g.x, g.y + g.cursor, width, height);
			g.cursor += (g.horizontal ? width : height) + Spacing;
			g.extent = Mathf.Max(g.extent, g.horizontal ? height : width);
			lastRect = r;
			return r;
		}

		internal static void Space(float pixels)
		{
			Top.cursor += pixels;
		}

		internal static Rect LastRect
		{
			get { return lastRect; }
		}

		// ---- controls ----

		static (object, int) NextKey()
		{
			return (owner, index++);
		}

		// The mouse event of this pass can reach a control here.
		static bool Reaches()
		{
			return (evt.type == EventType.MouseDown || evt.type == EventType.MouseUp) && GUI.enabled && window == target;
		}

		static void Record(string kind, string text, Texture image, string tip, Rect rect, bool on, int inWindow)
		{
			if (evt.type != EventType.Repaint || GUI.color.a <= 0f || rect.width <= 0f || rect.height <= 0f)
			{
				return;
			}
			Rect onScreen = new Rect(rect.position + origin, rect.size);
			recording.Add(new GUIControl { kind = kind, window = inWindow, text = text ?? "", image = image != null ? image.name : null, tip = tip ?? "", rect = onScreen, on = on });
			if (window != NoWindow && kind != "window")
			{
				windowArea = Rect.MinMaxRect(Mathf.Min(windowArea.xMin, onScreen.xMin), Mathf.Min(windowArea.yMin, onScreen.yMin), Mathf.Max(windowArea.xMax, onScreen.xMax), Mathf.Max(windowArea.yMax, onScreen.yMax));
			}
		}

		internal static void Label(Rect rect, GUIContent content, bool on = false)
		{
			index++;
			Record("label", content.text, content.image, content.tooltip, rect, on, window);
		}

		// A button: true when the mouse goes down and up on it.
		internal static bool Press(Rect rect, GUIContent content, string kind, bool on)
		{
			(object, int) key = NextKey();
			Record(kind, content.text, content.image, content.tooltip, rect, on, window);
			if (evt.type == EventType.MouseUp && hot.Equals(key))
			{
				hot = default((object, int));
				evt.Use();
				if (rect.Contains(evt.mousePosition))
				{
					GUI.changed = true;
					return true;
				}
			}
			else if (Reaches() && evt.type == EventType.MouseDown && rect.Contains(evt.mousePosition))
			{
				hot = key;
				evt.Use();
			}
			return false;
		}

		// The cells of a toolbar or selection grid over this rect, xCount a row: the chosen one.
		internal static int Grid(Rect rect, int selected, GUIContent[] cells, int xCount)
		{
			int count = cells.Length;
			xCount = Mathf.Max(1, Mathf.Min(xCount, count));
			int rows = (count + xCount - 1) / xCount;
			float w = rect.width / xCount, h = rows > 0 ? rect.height / rows : rect.height;
			for (int i = 0; i < count; i++)
			{
				Rect cell = new Rect(rect.x + (i % xCount) * w, rect.y + (i / xCount) * h, w, h);
				if (Press(cell, cells[i], "button", i == selected))
				{
					selected = i;
				}
			}
			return selected;
		}

		internal static void NameNext(string name)
		{
			nextName = name;
		}

		internal static void Focus(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				keyboard = default((object, int));
				focusName = null;
			}
			else
			{
				focusName = name;
			}
		}

		// A text field: takes the keyboard when clicked or named by FocusControl, then the typed text and Backspace.
		internal static string Field(Rect rect, string text, int maxLength)
		{
			(object, int) key = NextKey();
			string name = nextName;
			nextName = null;
			text = text ?? "";
			if (name != null && name == focusName)
			{
				focusName = null;
				if (!keyboard.Equals(key))
				{
					keyboard = key;
					selectAll = true;
				}
			}
			if (Reaches() && evt.type == EventType.MouseDown && rect.Contains(evt.mousePosition))
			{
				keyboard = key;
				selectAll = true;
				tookKeyboard = true;
				evt.Use();
			}
			bool focused = keyboard.Equals(key);
			if (focused && evt.type == EventType.KeyDown && GUI.enabled)
			{
				if (!string.IsNullOrEmpty(evt.typed))
				{
					text = (selectAll ? "" : text) + evt.typed;
				}
				else if (evt.keyCode == KeyCode.Backspace)
				{
					text = selectAll || text.Length == 0 ? "" : text.Substring(0, text.Length - 1);
				}
				else
				{
					focused = false;
				}
				if (focused)
				{
					selectAll = false;
					GUI.changed = true;
					evt.Use();
				}
				if (maxLength > 0 && text.Length > maxLength)
				{
					text = text.Substring(0, maxLength);
				}
			}
			Record("field", text, null, "", rect, keyboard.Equals(key), window);
			return text;
		}
	}
}
