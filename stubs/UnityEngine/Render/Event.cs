// Stands in for Unity's engine (UnityEngine.Event, EventType): the GUI event that the player loop's GUI passes
// (GUIPass.cs) hand to OnGUI; mousePosition is the pointer relative to the window or group being drawn. `typed` is the
// frame's typed text, which a KeyDown brings all at once.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
		Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12,
		ValidateCommand = 13, ExecuteCommand = 14, ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21,
		mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, scrollWheel = 6,
		repaint = 7, layout = 8, used = 12
	}

	public partial class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Layout;
		public KeyCode keyCode;
		public char character;
		internal Vector2 screenPosition;
		internal string typed;
		public Vector2 delta;
		public int button;
		public int clickCount;
		public bool shift;
		public bool control;
		public bool alt;
		public bool command;

		public Vector2 mousePosition
		{
			get { return screenPosition - GUIPass.origin; }
		}

		public bool isMouse
		{
			get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; }
		}

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
