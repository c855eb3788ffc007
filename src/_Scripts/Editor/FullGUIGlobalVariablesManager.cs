/*
 * Draws a draggable window for browsing and editing the groups and variables in
 * GlobalVariablesManager.Self. It has a toolbar for creating, deleting, saving and loading, a
 * group list on the left and a filtered list of the selected group's variables on the right. The
 * parameterless constructor gives a near full-screen editing window. The other constructor opens a
 * narrower picker whose Ok button reports the chosen group and variable through the callback,
 * after which the window closes. The host calls OnGui each GUI pass and can read MouseHover to
 * learn whether the pointer is over the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIGlobalVariablesManager
{
    string mouseOver = "";
    public Rect windowRect;
    bool selectionMode;
    public delegate void OnSelection(string group, string name);
    OnSelection callback;

    /// <summary>
    /// Field initializers run before this body, so a 1920 x 1080 screen gives a 1900 x 1000 window
    /// at (10, 70).
    /// </summary>
    public GUIGlobalVariablesManager()
    {
        if (windowRect.width == 0)
        {
            windowRect = new Rect(10f, 70f, width, height);
        }
    }

    /// <summary>
    /// In picker mode the window starts at (80, 40) and is Screen.width - 400 px wide; the delete
    /// buttons are hidden and LEGUIHelper.updateGUI is not called.
    /// </summary>
    public GUIGlobalVariablesManager(string selectedGroup, string selectedVariable, OnSelection callback)
    {
        if (windowRect.width == 0)
        {
            windowRect = new Rect(80f, 40f, width-60-320, height);
        }

        this.selectedGroup = selectedGroup;
        this.selectedVariable = selectedVariable;

        this.selectionMode = true;
        this.callback = callback;
    }

    int width = Screen.width - 20;
    int height = Screen.height - 80;
    Vector2 scrollPos = Vector2.zero;
    Vector2 scrollPos2 = Vector2.zero;
    string selectedGroup = string.Empty;
    string selectedVariable = string.Empty;

    /// <summary>
    /// Ok or Cancel clears this; after that OnGui draws nothing, and nothing in this class sets it
    /// back.
    /// </summary>
    bool opened = true;

    string filter = string.Empty;

    public string MouseHover()
    {
        return mouseOver;
    }

    List<LEBProperty> singlePropertyList = new List<LEBProperty>();
    public void OnGui()
    {       
        if (!opened)
        {
            return;
        }

        if (!selectionMode)
        {
            LEGUIHelper.updateGUI();
        }

        windowRect = GUI.Window(0, windowRect, DoWindow, new GUIContent("Global variables", string.Empty));


    }

    private void DoWindow(int windowID)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
        // s only sizes the layout slot for each group button, while sb draws the button
        // word-wrapped and left-aligned.
        GUIStyle s = new GUIStyle(GUI.skin.label);
        s.border = GUI.skin.button.border;
        s.padding = GUI.skin.button.padding;

        GUIStyle sb = new GUIStyle(GUI.skin.button);
        sb.wordWrap = true;
        sb.alignment = TextAnchor.MiddleLeft;

        GUILayout.BeginHorizontal();
        // Toolbar top
        if (GUILayout.Button("new group", GUILayout.Width(100)))
        {
            // The name selector calls back later, so the group is created and selected at that
            // point, not during this pass.
            LEGUIHelper.openNameSelector("New group",
                                         delegate(string name, System.Object param)
                                         {
                                             GlobalVariablesManager.Self.addGroup(name);
                                             selectedGroup = name;
                                         }, null, null);
                
        }
        if (selectedGroup != string.Empty)
        {
            if (GUILayout.Button("new var", GUILayout.Width(100)))
            {
                LEGUIHelper.openNameSelector("New var", 
                    delegate(string name, System.Object param)
                    {
                        // There is no separate add call: the new name goes through getProperty,
                        // the same call used below to read values, and is then selected.
                        GlobalVariablesManager.Self.getProperty(selectedGroup, name);
                        selectedVariable = name;
                    }, null, null);
        }
        }

        GUILayout.Space(50);
        // Edit tools
        if (selectedGroup != string.Empty)
        {
            if (!selectionMode)
            {
                if (GUILayout.Button("delete group", GUILayout.Width(100)))
                {
                    if (selectedGroup != string.Empty)
                    {
                        GlobalVariablesManager.Self.deleteGroup(selectedGroup);
                    }
                    selectedGroup = string.Empty;
                }
            }
            if (selectedVariable != string.Empty && !selectionMode)
            {
                if (GUILayout.Button("delete var", GUILayout.Width(100)))
                {
                    if (selectedVariable != string.Empty)
                    {
                        GlobalVariablesManager.Self.deleteProperty(selectedGroup, selectedVariable);
                    }
                    selectedVariable = string.Empty;
                }
            }
        }


        GUILayout.Space(50);
        // File tools

        if (GUILayout.Button("save",GUILayout.Width(50)))
        {
            // Both file actions open the browser at the streaming assets folder with the .gvars
            // extension and pass the chosen path to the manager.
            EvilFileBrowser.Open(Application.streamingAssetsPath, EvilFileBrowserMode.newFile, delegate(string path)
            {
                GlobalVariablesManager.Self.save(path);
            },
            ".gvars", string.Empty);
        }
        if (GUILayout.Button("load", GUILayout.Width(50)))
        {
            EvilFileBrowser.Open(Application.streamingAssetsPath, EvilFileBrowserMode.openFile, delegate(string path)
            {
                GlobalVariablesManager.Self.load(path);
            },
            ".gvars", string.Empty);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Filter", GUILayout.Width(50));
        filter = GUILayout.TextField(filter, GUILayout.Width(100));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Left column
        scrollPos = GUILayout.BeginScrollView(scrollPos, GUILayout.Width(200));
        foreach (string g in GlobalVariablesManager.Self.getGroups())
        {           
            GUILayout.BeginHorizontal();
            
            // GetRect reserves a 190 px slot and GUI.Button draws into it; the color is reset to
            // white after each entry so only the selected group is green.
            Rect r = GUILayoutUtility.GetRect (new GUIContent(g,g), s , GUILayout.Width(190));
            if (selectedGroup == g)
            {
                GUI.color = Color.green;
            }
            if (GUI.Button(r, g, sb))
            {
                selectedGroup = g;
            }
            GUI.color = Color.white;

            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        // Right column
        scrollPos2 = GUILayout.BeginScrollView(scrollPos2);
       
        GUILayout.BeginVertical();
        foreach (string v in GlobalVariablesManager.Self.getVariables(selectedGroup))
        {
            // The filter is a case-insensitive substring match on the variable name, and an empty
            // filter shows every variable.
            if (filter != string.Empty)
            {
                if (!v.ToLower().Contains(filter.ToLower())) continue;
            }
            
            LEBProperty p = GlobalVariablesManager.Self.getProperty(selectedGroup, v);
            // The one-element list is reused so drawPropertyList draws only this variable, beside
            // its select button.
            singlePropertyList.Clear();
            singlePropertyList.Add(p);
            GUILayout.BeginHorizontal();
            if (selectedVariable == v)
            {
                GUI.color = Color.green;
            }
            if (GUILayout.Button("->", GUILayout.Width(30)))
            {                
                selectedVariable = v;
               
            }
            GUI.color = Color.white;
            LEGUIHelper.drawPropertyList(singlePropertyList, null, null, false, null);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();

        GUILayout.EndScrollView();

        GUILayout.EndHorizontal();

        if (selectionMode)
        {
            GUILayout.BeginHorizontal();
            // Ok stays disabled until both a group and a variable are chosen; GUI.enabled is then
            // restored so Cancel stays clickable.
            if (selectedGroup == string.Empty || selectedVariable == string.Empty)
            {
                GUI.enabled = false;
            }
            if (GUILayout.Button("Ok", GUILayout.Width(70)))
            {
                
                callback(selectedGroup,selectedVariable);
                opened = false;
            }
            GUI.enabled = true;

            if (GUILayout.Button("Cancel", GUILayout.Width(70)))
            {
                opened = false;
            }
            GUILayout.EndHorizontal();
        }

        if (Event.current.type == EventType.Repaint)
        {
            mouseOver = GUI.tooltip;
        }

        // On every event with the pointer inside the window, this replaces the captured tooltip,
        // so MouseHover returns "globalVariablesInspector".
        Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);      // Mouse position
        if (windowRect.Contains(mousePos))
        {
            mouseOver = "globalVariablesInspector";
        }
    }

}
