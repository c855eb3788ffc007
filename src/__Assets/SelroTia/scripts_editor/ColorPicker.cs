/*
 * Shows one shared picker window. Open points it at a colour and a callback and enables it, and
 * OnGUI draws the window while the component is enabled. Each slider change sends the new colour
 * to the callback at once. OK only hides the window, so the last colour sent stands; Cancel sends
 * back the colour that Open was given.
 */
using UnityEngine;

/// <summary>
/// The editors' colour picker (IMGUI): red, green, blue and alpha sliders whose every change goes to
/// the callback; Cancel gives back the colour it was opened with.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    public delegate void OnColorChanged(Color color);

    private Color original;
    private Color current;
    private OnColorChanged callback;
    private Rect windowRect = new Rect(60, 60, 260, 200);

    private static ColorPicker opened;

    /// <summary>
    /// The one picker, once made, is reused. Opening it again replaces both the colour Cancel
    /// returns to and the callback, so the earlier caller gets no further calls.
    /// </summary>
    public static ColorPicker Open(Color color, OnColorChanged onColorChanged)
    {
        if (opened == null)
            opened = new GameObject("ColorPicker").AddComponent<ColorPicker>();
        opened.enabled = true;
        opened.original = color;
        opened.current = color;
        opened.callback = onColorChanged;
        return opened;
    }

    void OnGUI()
    {
        windowRect = GUI.Window(7332, windowRect, drawWindow, "Color");
    }

    private void drawWindow(int id)
    {
        Color picked = current;
        picked.r = slider("R", picked.r);
        picked.g = slider("G", picked.g);
        picked.b = slider("B", picked.b);
        picked.a = slider("A", picked.a);
        // Only a real change reaches the callback, not every repaint of the window.
        if (picked != current)
        {
            current = picked;
            if (callback != null)
                callback(current);
        }
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("OK"))
            enabled = false;
        if (GUILayout.Button("Cancel"))
        {
            if (callback != null)
                callback(original);
            enabled = false;
        }
        GUILayout.EndHorizontal();
    }

    private static float slider(string label, float value)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.Width(20));
        value = GUILayout.HorizontalSlider(value, 0f, 1f);
        GUILayout.EndHorizontal();
        return value;
    }
}
