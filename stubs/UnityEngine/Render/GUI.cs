// Stands in for Unity's engine (UnityEngine.GUI, GUILayout, GUILayoutUtility, GUIUtility): plain: keeps the GUI
// state it is given and draws nothing. No button is ever pressed: each control returns the value it was given.
namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill, ScaleAndCrop, ScaleToFit
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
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
		static string focused = "";

		public static GUISkin skin
		{
			get { return currentSkin ?? (currentSkin = new GUISkin()); }
			set { currentSkin = value; }
		}

		public static void Label(Rect position, string text, GUIStyle style = null) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style = null) { }
		public static void Label(Rect position, Texture image, GUIStyle style = null) { }
		public static void Box(Rect position, string text, GUIStyle style = null) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style = null) { }
		public static void Box(Rect position, Texture image, GUIStyle style = null) { }
		public static bool Button(Rect position, string text, GUIStyle style = null) { return false; }
		public static bool Button(Rect position, GUIContent content, GUIStyle style = null) { return false; }
		public static bool Button(Rect position, Texture image, GUIStyle style = null) { return false; }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style = null) { return value; }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style = null) { return value; }
		public static string TextField(Rect position, string text, GUIStyle style = null) { return text; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style = null) { return text; }
		public static string TextArea(Rect position, string text, GUIStyle style = null) { return text; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style = null) { return selected; }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style = null) { return selected; }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true) { }
		public static void BeginGroup(Rect position, GUIStyle style = null) { }
		public static void BeginGroup(Rect position, string text, GUIStyle style = null) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style = null) { return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style = null) { return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image, GUIStyle style = null) { return clientRect; }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style = null) { return clientRect; }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style = null) { return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void BringWindowToFront(int windowID) { }
		public static void SetNextControlName(string name) { }

		public static void FocusControl(string name)
		{
			focused = name ?? "";
		}
	}

	public static partial class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(GUIContent content, params GUILayoutOption[] options) { }
		public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(Texture image, params GUILayoutOption[] options) { }
		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return value; }
		public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) { return selected; }
		public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) { return selected; }
		public static int Toolbar(int selected, Texture[] images, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options) { return selected; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static partial class GUILayoutUtility
	{
		public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
		public static Rect GetRect(float width, float height, params GUILayoutOption[] options) { return new Rect(0f, 0f, width, height); }
		public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) { return new Rect(0f, 0f, width, height); }
		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return new Rect(Vector2.zero, style.CalcSize(content)); }
		public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, params GUILayoutOption[] options) { return new Rect(0f, 0f, minWidth, minHeight); }
	}

	public static partial class GUIUtility
	{
		static int lastControlID;

		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint; }
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}
}
