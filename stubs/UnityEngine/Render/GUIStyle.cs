// Stands in for Unity's engine (UnityEngine.GUIStyle, GUIStyleState, GUISkin, GUIContent): plain: keeps the
// looks it is given; sizes are measured as if each character were half the font size wide; Draw shows its text
// to the GUI pass as a label.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent()
		{
		}

		public GUIContent(string text) : this(text, null, "")
		{
		}

		public GUIContent(Texture image) : this("", image, "")
		{
		}

		public GUIContent(string text, string tooltip) : this(text, null, tooltip)
		{
		}

		public GUIContent(Texture image, string tooltip) : this("", image, tooltip)
		{
		}

		public GUIContent(string text, Texture image, string tooltip)
		{
			this.text = text;
			this.image = image;
			this.tooltip = tooltip;
		}
	}

	public partial class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public partial class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public RectOffset margin = new RectOffset();
		public RectOffset padding = new RectOffset();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = copy(other.normal);
			hover = copy(other.hover);
			active = copy(other.active);
			focused = copy(other.focused);
			border = copy(other.border);
			margin = copy(other.margin);
			padding = copy(other.padding);
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
		}

		static GUIStyleState copy(GUIStyleState s)
		{
			return new GUIStyleState { background = s.background, textColor = s.textColor };
		}

		static RectOffset copy(RectOffset r)
		{
			return new RectOffset(r.left, r.right, r.top, r.bottom);
		}

		/// <summary>
		/// Unlike Unity, which measures with font metrics, width is the longest line's length times
		/// half the font size (12 when fontSize is 0) plus side padding, and height is 1.2 sizes
		/// per line plus vertical padding: unpadded "Hello" gives 30 by 14.4.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines)
				longest = System.Math.Max(longest, l.Length);
			float size = fontSize > 0 ? fontSize : 12;
			return new Vector2(longest * size * 0.5f + padding.left + padding.right, lines.Length * size * 1.2f + padding.top + padding.bottom);
		}

		/// <summary>
		/// Both Draw overloads only record a label for the GUI pass and ignore the state flags,
		/// while Unity paints the style's background and content.
		/// </summary>
		public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
		{
			GUIPass.Label(position, new GUIContent(text), on);
		}

		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
		{
			GUIPass.Label(position, content, on);
		}

		public static implicit operator GUIStyle(string name)
		{
			return GUI.skin.GetStyle(name);
		}
	}

	public partial class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle textArea = new GUIStyle { name = "textarea" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle verticalSlider = new GUIStyle { name = "verticalslider" };
		public GUIStyle verticalSliderThumb = new GUIStyle { name = "verticalsliderthumb" };
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle scrollView = new GUIStyle { name = "scrollview" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		readonly Dictionary<string, GUIStyle> made = new Dictionary<string, GUIStyle>();

		// A style by name, among the skin's own and its custom styles; a name not there gets a new blank style.
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, label, textField, textArea, button, toggle, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb, horizontalScrollbar, verticalScrollbar, scrollView })
				if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase))
					return s;
			foreach (GUIStyle s in customStyles)
				if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase))
					return s;
			return null;
		}

		/// <summary>
		/// A missing name gets a blank style, kept and reused per name, unlike Unity, which logs a
		/// warning and gives its error style.
		/// </summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s == null && !made.TryGetValue(styleName, out s))
				made[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
	}
}
