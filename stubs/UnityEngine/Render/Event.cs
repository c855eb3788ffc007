// Stands in for Unity's engine (UnityEngine.Event, EventType): the GUI event that the player loop's GUI passes
// (GUIPass.cs) hand to OnGUI; mousePosition is the pointer relative to the window or group being drawn. `typed` is the
// frame's typed text, which a KeyDown brings all at once.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12,
		mouseDown = 0, mouseUp = 1, repaint = 7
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
