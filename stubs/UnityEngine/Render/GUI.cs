// Stands in for Unity's engine (UnityEngine.GUI, GUILayout, GUILayoutUtility, GUIUtility): the immediate-mode
// controls, run by the player loop's GUI passes (GUIPass.cs): they place themselves, take the mouse and the keyboard
// and return what the player did with them; nothing is drawn.
namespace UnityEngine
{
	public enum ScaleMode
	{
		/// <summary>
		/// Only StretchToFill is here; Unity's enum also has ScaleAndCrop and ScaleToFit.
		/// </summary>
		StretchToFill
	}

	public sealed class GUILayoutOption
	{
		internal enum Kind
		{
			Width, Height, MinWidth, MaxHeight, ExpandWidth
		}

		internal readonly Kind kind;
		internal readonly float value;

		internal GUILayoutOption(Kind kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static partial class GUI
	{
		public delegate void WindowFunction(int id);

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static bool changed;
		public static string tooltip = "";
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static GUISkin currentSkin;
		static readonly GUISkin defaultSkin = new GUISkin();

		public static GUISkin skin
		{
			get { return currentSkin ?? defaultSkin; }
			set { currentSkin = value; }
		}

		// The state each OnGUI starts from.
		internal static void Reset()
		{
			currentSkin = null;
			color = backgroundColor = Color.white;
			enabled = true;
			changed = false;
			tooltip = "";
			matrix = Matrix4x4.identity;
		}

		internal static GUIContent Content(string text) { return new GUIContent(text ?? ""); }
		internal static GUIContent Content(Texture image) { return new GUIContent(image); }
		internal static GUIContent[] Contents(string[] texts) { return System.Array.ConvertAll(texts ?? new string[0], Content); }
		internal static GUIContent[] Contents(Texture[] images) { return System.Array.ConvertAll(images ?? new Texture[0], Content); }

		/// <summary>
		/// The style argument here and in the other fixed-rect controls is ignored, and Box acts as
		/// Label; Unity draws each control with the given style.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style = null) { GUIPass.Label(position, Content(text)); }
		public static void Box(Rect position, string text, GUIStyle style = null) { GUIPass.Label(position, Content(text)); }
		public static bool Button(Rect position, string text, GUIStyle style = null) { return GUIPass.Press(position, Content(text), "button", false); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style = null) { return GUIPass.Press(position, content, "button", false); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style = null) { return GUIPass.Press(position, Content(text), "toggle", value) != value; }
		public static string TextField(Rect position, string text, GUIStyle style = null) { return GUIPass.Field(position, text, 0); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style = null) { return GUIPass.Field(position, text, maxLength); }
		/// <summary>
		/// Returns value unchanged, so the player cannot move it; Unity's slider follows a drag of
		/// its thumb.
		/// </summary>
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true) { }
		public static void BeginGroup(Rect position, GUIStyle style = null) { GUIPass.PushOrigin(position.position); }
		public static void EndGroup() { GUIPass.PopOrigin(); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style = null) { return GUIPass.Window(id, clientRect, func, text, false); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style = null) { return GUIPass.Window(id, clientRect, func, content.text.Length > 0 ? content.text : content.tooltip, false); }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style = null) { return GUIPass.Window(id, clientRect, func, text, true); }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style = null) { return GUIPass.Window(id, clientRect, func, content.text, true); }
		public static void DragWindow() { GUIPass.DragWindow(new Rect(0f, 0f, 10000f, 10000f)); }
		public static void DragWindow(Rect position) { GUIPass.DragWindow(position); }
		public static void BringWindowToFront(int windowID) { GUIPass.BringToFront(windowID); }
		public static void SetNextControlName(string name) { GUIPass.NameNext(name); }
		public static void FocusControl(string name) { GUIPass.Focus(name); }
	}

	public static partial class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f); }

		// The place of a control showing this content: its measured size, at least the given one.
		static Rect Place(GUIContent content, GUIStyle style, GUILayoutOption[] options, float minWidth = 0f, float minHeight = 18f)
		{
			// Any image counts as 32 by 32, whatever its size; Unity measures the image itself.
			Vector2 size = content.image != null ? new Vector2(32f, 32f) : (style ?? GUI.skin.label).CalcSize(content);
			return GUIPass.Place(Mathf.Max(size.x, minWidth), Mathf.Max(size.y, minHeight), options, true);
		}

		static void DoLabel(GUIContent content, GUIStyle style, GUILayoutOption[] options) { GUIPass.Label(Place(content, style, options), content); }
		static bool DoButton(GUIContent content, GUIStyle style, GUILayoutOption[] options) { return GUIPass.Press(Place(content, style ?? GUI.skin.button, options, 20f, 20f), content, "button", false); }
		static bool DoToggle(bool value, GUIContent content, GUIStyle style, GUILayoutOption[] options) { return GUIPass.Press(Place(content, style ?? GUI.skin.toggle, options, 20f, 20f), content, "toggle", value) != value; }
		static string DoField(string text, int maxLength, GUIStyle style, GUILayoutOption[] options) { return GUIPass.Field(Place(Content(text), style ?? GUI.skin.textField, options, 60f, 20f), text, maxLength); }

		static int DoGrid(int selected, GUIContent[] cells, int xCount, GUIStyle style, GUILayoutOption[] options)
		{
			Vector2 cell = new Vector2(20f, 20f);
			foreach (GUIContent c in cells)
			{
				Vector2 size = c.image != null ? new Vector2(32f, 32f) : (style ?? GUI.skin.button).CalcSize(c);
				cell = Vector2.Max(cell, size);
			}
			int columns = Mathf.Max(1, Mathf.Min(xCount, cells.Length));
			int rows = (cells.Length + columns - 1) / columns;
			Rect r = GUIPass.Place(cell.x * columns, cell.y * rows, options, false);
			return GUIPass.Grid(r, selected, cells, columns);
		}

		static GUIContent Content(string text) { return GUI.Content(text); }
		static GUIContent Content(Texture image) { return GUI.Content(image); }

		public static void Label(string text, params GUILayoutOption[] options) { DoLabel(Content(text), null, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { DoLabel(Content(text), style, options); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { DoLabel(Content(text), style, options); }
		public static void Box(Texture image, params GUILayoutOption[] options) { DoLabel(Content(image), null, options); }
		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { DoLabel(Content(image), style, options); }
		public static bool Button(string text, params GUILayoutOption[] options) { return DoButton(Content(text), null, options); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return DoButton(Content(text), style, options); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return DoButton(content, null, options); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return DoButton(Content(image), null, options); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return DoButton(Content(image), style, options); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return DoToggle(value, Content(text), null, options); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return DoToggle(value, Content(text), style, options); }
		public static string TextField(string text, params GUILayoutOption[] options) { return DoField(text, 0, null, options); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return DoField(text, 0, null, options); }
		/// <summary>
		/// Takes a 60 by 12 place in the layout and returns value unchanged; Unity's slider moves
		/// with a drag.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { GUIPass.Place(60f, 12f, options, false); return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return DoGrid(selected, GUI.Contents(texts), int.MaxValue, null, options); }
		public static int Toolbar(int selected, Texture[] images, params GUILayoutOption[] options) { return DoGrid(selected, GUI.Contents(images), int.MaxValue, null, options); }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return DoGrid(selected, GUI.Contents(texts), xCount, null, options); }
		public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options) { return DoGrid(selected, GUI.Contents(images), xCount, null, options); }
		public static void Space(float pixels) { GUIPass.Space(pixels); }
		/// <summary>
		/// Takes no place, so the controls after it do not move to the far side; in Unity it takes
		/// up the spare room of its group.
		/// </summary>
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUIPass.BeginGroup(true, options); }
		/// <summary>
		/// The style is ignored here and in BeginVertical, so its padding adds nothing; Unity
		/// applies it to the group.
		/// </summary>
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUIPass.BeginGroup(true, options); }
		public static void EndHorizontal() { GUIPass.EndGroup(); }
		public static void BeginVertical(params GUILayoutOption[] options) { GUIPass.BeginGroup(false, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUIPass.BeginGroup(false, options); }
		public static void EndVertical() { GUIPass.EndGroup(); }
		public static void BeginArea(Rect screenRect) { GUIPass.BeginArea(screenRect); }
		public static void EndArea() { GUIPass.EndArea(); }

		// A scroll view shows all it holds: its height follows its content.
		static Vector2 BeginScroll(Vector2 scrollPosition, GUILayoutOption[] options)
		{
			GUIPass.BeginGroup(false, System.Array.FindAll(options ?? new GUILayoutOption[0], o => o.kind == GUILayoutOption.Kind.Width));
			// The position comes back as given and only Width options are kept; Unity's scroll
			// view honours a fixed height and changes the position as the player scrolls.
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return BeginScroll(scrollPosition, options); }
		public static void EndScrollView() { GUIPass.EndGroup(); }
	}

	public static partial class GUILayoutUtility
	{
		public static Rect GetLastRect() { return GUIPass.LastRect; }
		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Vector2 size = style.CalcSize(content); return GUIPass.Place(size.x, Mathf.Max(size.y, 18f), options, true); }
	}

	public static partial class GUIUtility
	{
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint + GUIPass.origin; }
		/// <summary>
		/// Both pivot helpers leave GUI.matrix as it is; Unity's change it to rotate or scale the
		/// controls drawn after.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}
}
