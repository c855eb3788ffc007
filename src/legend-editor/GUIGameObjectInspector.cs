/*
 * Shows a window for one GameObject whose text fields edit its local position and rotation
 * directly. When the object has a GameUnitConnector, the window also edits its ID and label. Each
 * OnGui pass draws the main window and, while inputWindow is set, a modal window for typing a new
 * ID. The ID can be changed only when the connector has no logic graph. The modal rejects an empty
 * ID or one that SceneManager already maps to another unit.
 */
using UnityEngine;

public class GUIGameObjectInspector
{
    private GameObject target;
    /// <summary>
    /// Null when the object has no GameUnitConnector; the ID and label rows are then skipped.
    /// </summary>
    private GameUnitConnector targetConnector;

    private string mouseOver;
    public Rect windowRect;
    public Rect inputWindowRect;
    public bool inputWindow;

    private int width = 250;
    private int height = 170;

    private string newIdValue = string.Empty;
    

    public GUIGameObjectInspector(GameObject _target)
    {
        target = _target;
        targetConnector = _target.GetComponent<GameUnitConnector>();
        if (windowRect.width == 0f)
        {
            // Placed so its right edge is 250 pixels left of the camera's right edge: x =
            // pixelWidth - 500.
            windowRect = new Rect(Camera.main.pixelWidth - width - 250, 40, width, height);
        }

        // 200 pixels wide and centered horizontally on the camera.
        inputWindowRect = new Rect(Camera.main.pixelWidth / 2f - 100f, 100f, 200f, 75f);
    }


    public string MouseHover()
    {
        return mouseOver;
    }

    public void OnGui()
    {
        windowRect = GUI.Window(0, windowRect, DoWindow, new GUIContent("Selected object", "Object"));

        if (inputWindow)
            inputWindowRect = GUI.ModalWindow(3922, inputWindowRect, DoInputWindow, new GUIContent("New ID", string.Empty));
    }

    void DoWindow(int windowID)
    {
        string sVal = string.Empty;
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUILayout.Label("Position");
        GUILayout.BeginHorizontal();

        // Starts from the current position, so an axis whose text does not parse keeps its old
        // value.
        Vector3 newValue = target.transform.localPosition;
        
        GUILayout.Label("X", GUILayout.Width(10));
        // "0.00##" shows two to four decimals: 1.5 becomes "1.50". The text is rebuilt from the
        // transform every frame, so input that fails to parse is dropped on the next frame.
        sVal = GUILayout.TextField(target.transform.localPosition.x.ToString("0.00##"), GUILayout.Width(60));
        try { newValue.x=float.Parse(sVal); }
        catch { }
        GUILayout.Label("Y", GUILayout.Width(10));
        sVal = GUILayout.TextField(target.transform.localPosition.y.ToString("0.00##"), GUILayout.Width(60));
        try { newValue.y = float.Parse(sVal); }
        catch { }
        GUILayout.Label("Z", GUILayout.Width(10));
        sVal = GUILayout.TextField(target.transform.localPosition.z.ToString("0.00##"), GUILayout.Width(60));
        try { newValue.z = float.Parse(sVal); }
        catch { }

        // Writes back only when a field actually changed the value.
        if (target.transform.localPosition != newValue)
        {
            target.transform.localPosition = newValue;
        }
        GUILayout.EndHorizontal();

        GUILayout.Label("Rotation");
        GUILayout.BeginHorizontal();

        // eulerAngles reads back in the 0 to 360 range, so a typed -90 is shown as 270 on the next
        // frame.
        Vector3 newRot = target.transform.localRotation.eulerAngles;
        GUILayout.Label("X", GUILayout.Width(10));
        sVal = GUILayout.TextField(target.transform.localRotation.eulerAngles.x.ToString("0.00##"), GUILayout.Width(60));
        try { newRot.x = float.Parse(sVal); }
        catch { }
        GUILayout.Label("Y", GUILayout.Width(10));
        sVal = GUILayout.TextField(target.transform.localRotation.eulerAngles.y.ToString("0.00##"), GUILayout.Width(60));
        try { newRot.y = float.Parse(sVal); }
        catch { }
        GUILayout.Label("Z", GUILayout.Width(10));
        sVal = GUILayout.TextField(target.transform.localRotation.eulerAngles.z.ToString("0.00##"), GUILayout.Width(60));
        try { newRot.z = float.Parse(sVal); }
        catch { }

        // Unity's quaternion equality is approximate, so tiny parse differences do not cause a
        // write.
        if (target.transform.localRotation != Quaternion.Euler(newRot))
        {
            target.transform.localRotation = Quaternion.Euler(newRot);
        }
        GUILayout.EndHorizontal();

        if (targetConnector != null)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Object ID:");
            // With no logic graph the ID is a button that opens the modal; otherwise it is a
            // read-only label.
            if (targetConnector.logicGraph == null)
            {
            if (GUILayout.Button(targetConnector.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString))
            {
                inputWindow = true;
                // Seeds the modal text with the current ID.
                newIdValue = targetConnector.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString;
            }
            }
            else
                GUILayout.Label(targetConnector.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Label: ", GUILayout.Width(100));

            string objLabel = EditorGui.Self.getGameUnitLabel(targetConnector.gameUnit);
            // A null label is shown as empty, so setGameUnitLabel runs only after the user
            // actually types.
            if (objLabel == null)
                objLabel = string.Empty;

            string newLabel = GUILayout.TextField(objLabel);
            if (objLabel != newLabel)
            {
                EditorGui.Self.setGameUnitLabel(targetConnector.gameUnit, newLabel);
            }
            GUILayout.EndHorizontal();
        }

        if(Event.current.type == EventType.Repaint)
            mouseOver = GUI.tooltip;

        Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mp))
            mouseOver = "statsInspector";
    }

    void DoInputWindow(int windowId)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUILayout.BeginVertical();
        newIdValue = GUILayout.TextField(newIdValue);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Cancel"))
        {
            inputWindow = false;
        }

        // Typing the unit's own current ID is allowed, because the found unit is then the target
        // itself.
        GameUnit alreadyExist = SceneManager.Self.getRpgUnit(newIdValue);
        bool incorrect = false;
        if (newIdValue == string.Empty || (alreadyExist != null && alreadyExist != targetConnector.gameUnit))
        {
            // The red tint colors the Ok button to flag an empty or duplicate ID; Ok is ignored
            // while incorrect.
            GUI.color = Color.red;
            incorrect = true;
        }

        if (GUILayout.Button("Ok"))
        {
            if (!incorrect)
            {
                // Writes the new ID straight into the unit's "Generics" stats and closes the
                // modal.
                targetConnector.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString = newIdValue;
                inputWindow = false;
            }
        }
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }
}
