/*
 * Draws a draggable catalog window listing keys with editable text values. It lets the user add,
 * delete, filter and pick keys, switch language, and export or import the catalog through a file
 * browser. OnGui must be called on every GUI pass; it hands layout and input to DoWindow through
 * GUI.Window. The parameterless constructor builds the full editor. The other constructor opens a
 * selection mode that hides delete, export and import; on Ok it passes the chosen key and the
 * stored param to the callback, then closes.
 */
using UnityEngine;

public class GUICatalogManager
{
    public delegate void OnSelection(string key, object param);

    /// <summary>
    /// Taken from the screen size once, when the instance is created, so later resolution changes
    /// do not resize the window.
    /// </summary>
    private int width = Screen.width - 20;
    private int height = Screen.height - 80;

    private string mouseOver;

    public Rect windowRect;
    private Vector2 scrollPos = Vector2.zero;
    /// <summary>
    /// Empty means nothing is selected; delete does nothing in that state.
    /// </summary>
    private string selectedKey = string.Empty;
    private bool opened = true;

    private bool selectionMode;
    private OnSelection callback;
    private object param;

    /// <summary>
    /// Static, so the filter text is shared by every instance and survives after a window closes.
    /// </summary>
    private static string filter = string.Empty;

    public GUICatalogManager()
    {
        if (windowRect.width == 0f)
        {
            windowRect = new Rect(10, 70, width, height);
        }
    }

    public GUICatalogManager(string selected, OnSelection callback, object param)
    {
        if (windowRect.width == 0f)
        {
            // The selection window is 380 pixels narrower than the derived width: on a 1920-wide
            // screen width is 1900, so the window is 1520 wide.
            windowRect = new Rect(80, 40, width - 60 - 320, height);
        }
        selectedKey = selected;
        selectionMode = true;
        this.callback = callback;
        this.param = param;
    }

    public string MouseHover()
    {
        return mouseOver;
    }

    public void OnGui()
    {
        // Once Ok or Cancel clears this flag in selection mode, nothing in this class sets it
        // again, so that instance draws nothing more.
        if (!opened) return;
        if (!selectionMode) LEGUIHelper.updateGUI();
        windowRect = GUI.Window(0, windowRect, DoWindow, new GUIContent("Catalog", string.Empty));
    }

    void DoWindow(int windowID)
    {
        string newVal = string.Empty;
        // The 10000-wide strip covers the whole 20-pixel title bar whatever the window width, so
        // dragging works anywhere along it.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.border = GUI.skin.button.border;
        style.padding = GUI.skin.button.padding;

        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.wordWrap = true;
        buttonStyle.alignment = TextAnchor.MiddleLeft;

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("new", GUILayout.Width(50)))
        {
            //Показываем окно с вводом имени
            LEGUIHelper.openNameSelector("New key", delegate(string name, object param)
            {
                CatalogManager.addKey(name);
                // Setting the filter to the new name narrows the list so the freshly added key is
                // shown.
                filter = name;
            }, null);
        }

        if (!selectionMode)
            if (GUILayout.Button("delete", GUILayout.Width(50)))
            {
                if (selectedKey != string.Empty)
                {
                    CatalogManager.deleteKey(selectedKey);
                }
            }

        GUILayout.Space(50f);
        GUILayout.Label("Language:", GUILayout.Width(75));
        if (GUILayout.Button(CatalogManager.currentLanguage, GUILayout.Width(100)))
        {
            LEGUIHelper.openNameSelector("Language", delegate(string name, object param)
            {
                CatalogManager.loadCatalog(name);
                // Cleared so that no key from the previously loaded language stays selected.
                selectedKey = string.Empty;
            }, CatalogManager.languages);
        }

        if (!selectionMode)
            if (GUILayout.Button("Export", GUILayout.Width(70)))
            {
                EvilFileBrowser.Open(Application.streamingAssetsPath, EvilFileBrowserMode.newFile,
                (path) =>
                {
                    CatalogManager.export(path);
                }, string.Empty, "Export Catalog");
            }

        if (!selectionMode)
            if (GUILayout.Button("Import", GUILayout.Width(70)))
            {
                EvilFileBrowser.Open(Application.streamingAssetsPath, EvilFileBrowserMode.openFile,
                (path) =>
                {
                    CatalogManager.import(path);
                }, string.Empty, "Import Catalog");
            }
        
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Filter", GUILayout.Width(50));
        filter = GUILayout.TextField(filter, GUILayout.Width(100));
        GUILayout.EndHorizontal();
        
        scrollPos = GUILayout.BeginScrollView(scrollPos);
        foreach (string k in CatalogManager.Self.getKeys())
        {
            // Case-insensitive substring match: filter "Btn" keeps "menu_btn_ok"; an empty filter
            // shows every key.
            if (filter != string.Empty)
                if (!k.ToLower().Contains(filter.ToLower()))
                    continue;

            GUILayout.BeginHorizontal();
            Rect r = GUILayoutUtility.GetRect(new GUIContent(k, k), style, GUILayout.Width(200));
            // Green tint marks the selected row; the color is reset to white after the button so
            // later controls are not tinted.
            if (selectedKey == k)
                GUI.color = Color.green;

            if (GUI.Button(r, k, buttonStyle))
                selectedKey = k;

            GUI.color = Color.white;

            newVal = GUILayout.TextArea(CatalogManager.Self[k]);
            // TextArea returns the edited text; modifyValue is called only when it differs, so
            // untouched rows are not written back every frame.
            if (newVal != CatalogManager.Self[k])
            {
                CatalogManager.modifyValue(k, newVal);
            }

            GUILayout.Space(10);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        if (selectionMode)
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Ok", GUILayout.Width(70)))
            {
                // The key may still be empty if the user pressed Ok without picking a row.
                callback(selectedKey, param);
                opened = false;
            }
            if (GUILayout.Button("Cancel", GUILayout.Width(70)))
            {
                opened = false;
            }
            GUILayout.EndHorizontal();
        }

        // GUI.tooltip is read only during Repaint; below, it is overridden with a fixed marker
        // whenever the mouse is inside the window.
        if (Event.current.type == EventType.Repaint)
            mouseOver = GUI.tooltip;

        // Input.mousePosition counts y from the bottom, GUI rects from the top, so y is flipped
        // before the hit test.
        Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mp))
            mouseOver = "catalogInspector";
    }
}
