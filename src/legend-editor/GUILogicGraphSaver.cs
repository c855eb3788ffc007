/*
 * open gathers the modified graphs that have a filename, from every editor in EditorGui's
 * aiEditors and from the last editor given to Update, and shows them in a modal window. The stored
 * callback runs once, when the dialog closes: through Save all, through Don't save, or when Update
 * finds every listed graph saved elsewhere. With nothing to save, open calls it straight away.
 */
using System.Collections.Generic;
using UnityEngine;

// asks to save the logic graphs left modified in the editors, then goes on (after a scene save, before a load)
public class GUILogicGraphSaver
{
    public delegate void OnClose();

    public Rect windowRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 100, 300, 200);

    private bool opened = false;
    private OnClose onClose;
    private List<GraphData> unsaved = new List<GraphData>();
    private LogicEngineEditor currentEditor;
    private Vector2 scrollPosition = Vector2.zero;

    public void open(OnClose _onClose)
    {
        onClose = _onClose;
        unsaved.Clear();
        List<LogicEngineEditor> editors = new List<LogicEngineEditor>(EditorGui.Self.aiEditors.Values);
        if (currentEditor != null && !editors.Contains(currentEditor))
            editors.Add(currentEditor);
        foreach (LogicEngineEditor editor in editors)
        {
            foreach (GraphData data in editor.graphStack)
            {
                // A graph held by more than one editor is listed only once.
                if (data.modified && !string.IsNullOrEmpty(data.graphToEdit.filename) && !unsaved.Contains(data))
                    unsaved.Add(data);
            }
        }
        opened = true;
        if (unsaved.Count == 0)
            close();
    }

    private void close()
    {
        opened = false;
        unsaved.Clear();
        // onClose is cleared before the call, so a callback that opens the saver again keeps its
        // new callback.
        OnClose callback = onClose;
        onClose = null;
        if (callback != null)
            callback();
    }

    // the editor on screen, and the graphs saved meanwhile from it
    public void Update(LogicEngineEditor editor)
    {
        currentEditor = editor;
        if (!opened)
            return;
        // Graphs saved from the editor in the meantime drop off the list, and the dialog closes by
        // itself once none are left.
        unsaved.RemoveAll(data => !data.modified);
        if (unsaved.Count == 0)
            close();
    }

    public bool MouseHover()
    {
        Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        return opened && windowRect.Contains(mp);
    }

    public void OnGui()
    {
        if (opened)
            windowRect = GUI.ModalWindow(671, windowRect, DoWindow, "Save logic graphs?");
    }

    private void DoWindow(int windowID)
    {
        GUILayout.BeginVertical();
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        foreach (GraphData data in unsaved)
        {
            GUILayout.Label(data.graphToEdit.filename);
        }
        GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Save all"))
        {
            foreach (GraphData data in unsaved)
            {
                LogicEngineGraph.saveToFile(data.graphToEdit.filename, data.graphToEdit);
                data.modified = false;
            }
            close();
        }
        // Don't save leaves the modified flags set, so the next open lists these graphs again.
        if (GUILayout.Button("Don't save"))
        {
            close();
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUI.DragWindow();
    }
}
