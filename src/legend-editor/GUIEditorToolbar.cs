/*
 * Draws a small toolbar window at the bottom of the screen. It holds a rotation step angle and
 * axis, buttons that make EditorGui.Self snap the selection to the floor or clone it, and a toggle
 * between Bottom and Pivot place modes. getRotationAngle turns the chosen angle and axis into a
 * rotation for other code to apply. MouseHover only tests the mouse position against the window
 * rect.
 */
using UnityEngine;

public class GUIEditorToolbar
{

    private string mouseOver;
    public Rect windowRect;

    public float height = 50f;
    /// <summary>
    /// Index into axis; the default 1 selects y.
    /// </summary>
    private int selectedAxes = 1;      
    private float angle = 90f;
    private string[] axis = new string[]{"x","y","z"};

    public GUIEditorToolbar()
    {
        float width = 400f;
        // The window's bottom edge sits on the screen bottom; on a 1920-wide screen the left edge
        // is 1920 - 400 - 395 = 1125.
        windowRect = new Rect(Screen.width - width - 250f - 145f,
            Screen.height - height, width, height);
    }

    public bool MouseHover()
    {
        Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mp))
            return true;

        return false;
    }

    public void OnGui()
    {
        windowRect = GUI.Window(669, windowRect, DoWindow, new GUIContent("Rotation(Key:R)    Snap to                           Place mode" + ((char)6),"Rotation"));
    }

    private void DoWindow(int windowID)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUILayout.BeginHorizontal();

        // The "##" format prints 90 as "90" but 0 as an empty string. Text that fails to parse
        // throws, the exception is swallowed, and the previous angle is kept.
        string s = GUILayout.TextField(angle.ToString("##"), GUILayout.Width(30));
        try
        {
            angle = float.Parse(s);
        }
        catch
        { }

        selectedAxes = GUILayout.Toolbar(selectedAxes, axis, GUILayout.Width(70));

        GUILayout.Space(3f);
        if (GUILayout.Button("floor", GUILayout.Width(85)))
            EditorGui.Self.snapSelectionToFloor();

        GUILayout.Space(3f);
        if (GUILayout.Button("Clone (Alt+D)", GUILayout.Width(95)))
        {
            EditorGui.Self.cloneSelection();
        }

        GUILayout.Space(3f);
        if (GUILayout.Button(EditorGui.Self.placeMode.ToString(),GUILayout.Width(75)))
        {
            // Each click flips between the two modes; the button caption shows the current one.
            if (EditorGui.Self.placeMode == EditorGui.PlaceMode.Bottom)
                EditorGui.Self.placeMode = EditorGui.PlaceMode.Pivot;
            else
                EditorGui.Self.placeMode = EditorGui.PlaceMode.Bottom;
        }
        GUILayout.EndHorizontal();


        if (Event.current.type == EventType.Repaint)
            mouseOver = GUI.tooltip;

        Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mp))
            mouseOver = "EditorToolbar";
    }

    public Quaternion getRotationAngle()
    {
        Vector3 v = new Vector3();
        // With selectedAxes 1 and angle 90 the vector is (0, 90, 0), a 90-degree turn about y.
        v[selectedAxes] = angle;
        return Quaternion.Euler(v);
    }
}
