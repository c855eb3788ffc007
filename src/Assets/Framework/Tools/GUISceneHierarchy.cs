/*
 * Draws the editor's collapsible scene hierarchy window, listing game units or game prefabs as an
 * indented tree and letting the user select, parent, unparent and open logic graphs. It is not a
 * component: an owner must call OnGui from its own OnGUI, call onSelection when the editor
 * selection changes, and may call reset to drop a pending parent operation. Top-level rows are
 * objects absent from SceneManager.Self.gameObjectsParents; drawElement and the childrensOf
 * overloads recurse through that dictionary. isLastChildStack records, per nesting level, whether
 * a row is its parent's last child so the connector textures can be chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using System.Security.Cryptography;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;


public class GUISceneHierarchy
{
    int width = 250;

    Vector2 scrollPosition = Vector2.zero;
    public Rect windowRect;

    string mouseOver;

    /// <summary>
    /// Objects waiting for a parent, copied from the selection when Parent is pressed and emptied
    /// by onSelection or reset.
    /// </summary>
    List<GameObject> toParent = new List<GameObject>();
    bool parentMode = false;

    bool needInit = true;

    GUIStyle style;

    Texture h1;
    Texture h2;
    Texture h3;

    /// <summary>
    /// Holds one entry per row currently being drawn in the recursion; the top is the current row's
    /// own last-child flag.
    /// </summary>
    Stack<bool> isLastChildStack = new Stack<bool>();

    string search = String.Empty;
    int tab = 0;
    bool hide = true;
    /// <summary>
    /// A new instance has a zero-width rect, so the window starts docked to the right edge at y
    /// 220; its height is set every frame by DoWindow.
    /// </summary>
    public GUISceneHierarchy()
    {
        if (windowRect.width == 0)
        {
            windowRect = new Rect(Screen.width - width, 220, width, 0);
        }
    }

    /// <summary>
    /// Called lazily from OnGui because GUI.skin can only be read during an OnGUI call.
    /// </summary>
    void init()
    {
        style = new GUIStyle(GUI.skin.label);
        style.normal.background = new Texture2D(1, 1);
        style.border = new RectOffset(0, 0, 0, 0);
        style.padding = style.border;
        style.margin = style.border;

        // h1 is drawn beside a row that has later siblings, h2 beside a last child, and h3 in the
        // columns of ancestors that are not last children.
        h1 = (Texture)Resources.Load("h1");
        h2 = (Texture)Resources.Load("h2");
        h3 = (Texture)Resources.Load("h3");

        needInit = false;
    }

    //custom close
    public void reset()
    {
        // Cancels a pending Parent operation so that a later selection is not taken as the new
        // parent.
        toParent.Clear();
        parentMode = false;
    }

    public bool MouseHover()
    {
        // Input.mousePosition counts y from the bottom while GUI rects count from the top, so y is
        // flipped; on a 1080-pixel screen a mouse y of 1000 becomes 80.
        Vector2 mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mousePosition))
            return true;
        return false;
    }

    public void OnGui()
    {
        if (needInit)
            init();

        // The window title is empty; the GUIContent only carries the tooltip "Object".
        windowRect = GUI.Window(667, windowRect, DoWindow,
             new GUIContent(string.Empty, "Object"));
    }


    void DoWindow(int windowID)
    {
        string caption = "show hierarchy";
        if (!hide)
            caption = "hide hierarchy";

        if (GUI.Button(new Rect(2, 2, windowRect.width - 4, 18), caption))
            hide = !hide;

        // When collapsed, only the toggle is drawn and the window shrinks to 25 pixels, returning
        // before any GUILayout call.
        if (hide)
        {
            windowRect.height = 25;
            return;
        }

        // Stretches down to 130 pixels above the screen bottom: with the default y of 220 on a
        // 1080-pixel screen, the height is 730.
        windowRect.height = Screen.height - windowRect.y - 130;

        tab = GUILayout.Toolbar(tab, new string[] {  
			"GameUnits",  
			"Prefabs",  
		});  

        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        style.padding.top = 0;

        GUILayout.BeginHorizontal();
        GUILayout.Label("Search", GUILayout.Width(45));
        search = GUILayout.TextField(search);
        if (GUILayout.Button("x", GUILayout.Width(18)))
        {
            search = string.Empty;
        }
        GUILayout.EndHorizontal();

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        //external gameunits
        if (tab == 0)
        {
            // External game units come first on the GameUnits tab, outside the tree and followed
            // by a 20-pixel gap.
            foreach (GameUnit gameUnit in EditorGui.Self.externalGameUnits)
            {
                drawExternalGameUnit(gameUnit);
            }

            GUILayout.Space(20);
        }

        switch (tab)
        {
            case 0:
                foreach (GameUnit gameUnit in SceneManager.Self.gameUnits)
                {
                    // Only roots start a tree: units with an entry in gameObjectsParents are drawn
                    // by their parent's recursion, and the object named LogicEngineDummy is left
                    // out.
                    if (!SceneManager.Self.gameObjectsParents.ContainsKey(gameUnit.connector) && gameUnit.gameObject.name != "LogicEngineDummy")
                    {
                        drawElement(gameUnit.connector);
                    }
                }
                break;
            case 1:
                // Same root rule for prefabs; parented prefabs appear under their parent instead.
                foreach (GamePrefab gamePrefab in SceneManager.Self.gamePrefabs)
                {
                    if (!SceneManager.Self.gameObjectsParents.ContainsKey(gamePrefab))
                    {
                        drawElement(gamePrefab);
                    }
                }
                break;
        }

        GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();

        // Action buttons appear only when something is selected; while a Parent operation is
        // pending they are replaced by a prompt.
        if (EditorGui.Self.selectedObjects.Count > 0)
        {
            if (parentMode)
            {
                GUILayout.Label("SELECT PARENT OBJECT");
            }
            else
            {
                if (EditorGui.Self.selectedObject != null && GUILayout.Button("GOTO (F)"))
                {
                    EditorGui.Self.FocusCameraOnGameObject(EditorGui.Self.selectedObject);
                }
                GUILayout.Space(20);

                if (GUILayout.Button("Unparent"))
                {
                    foreach (GameObject go in EditorGui.Self.selectedObjects)
                    {
                        // Unparent applies to every selected object, each looked up by its
                        // SceneObject component.
                        SceneManager.Self.unparentObject(go.GetComponent<SceneObject>());
                    }
                }
                if (GUILayout.Button("Parent"))
                {
                    // Parent does not act yet: it stores a copy of the selection, and onSelection
                    // completes the operation when the user selects the target.
                    parentMode = true;
                    toParent = new List<GameObject>(EditorGui.Self.selectedObjects);
                }
            }
        }

        GUILayout.EndHorizontal();

        // mouseOver takes the tooltip only on Repaint events and is then overwritten with
        // "sceneHierarchy" whenever the mouse is over this window.
        if (Event.current.type == EventType.Repaint)
            mouseOver = GUI.tooltip;

        Vector2 mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (windowRect.Contains(mousePosition))
        {
            mouseOver = "sceneHierarchy";
        }
    }

    void childrensOf(GamePrefab parent, int depth)
    {
        // Scans the whole parent dictionary for entries whose parent is this prefab, so each call
        // costs one pass over all parented objects.
        List<SceneObject> tmp = new List<SceneObject>();

        foreach (SceneObject child in SceneManager.Self.gameObjectsParents.Keys)
        {
            SceneManager.ParentDescriptor des = SceneManager.Self.gameObjectsParents[child];
            if (des.parentType == SceneObjectType.GamePrefab && des.gamePrefab == parent)
            {
                tmp.Add(child);
            }
        }

        // sibling counts from 1 so that the last child matches tmpCount: with three children the
        // flags passed are false, false, true.
        int sibling = 1;
        int tmpCount = tmp.Count;
        foreach (SceneObject child in tmp)
        {
            drawElement(child, depth + 1, sibling == tmpCount);
            sibling++;
        }
    }

    void childrensOf(GameUnit parent, int depth)
    {
        // Units whose ID is ScenePrefab list no children through this overload.
        if (parent.gameUnitID == "ScenePrefab")
            return;

        List<SceneObject> tmp = new List<SceneObject>();

        foreach (SceneObject child in SceneManager.Self.gameObjectsParents.Keys)
        {
            SceneManager.ParentDescriptor des = SceneManager.Self.gameObjectsParents[child];
            if (des.parentType == SceneObjectType.GameUnit && des.gameUnit == parent)
            {
                tmp.Add(child);
            }
        }

        int sibling = 1;
        int tmpCount = tmp.Count;
        foreach (SceneObject child in tmp)
        {
            drawElement(child, depth + 1, sibling == tmpCount);
            sibling++;
        }
    }

    void drawExternalGameUnit(GameUnit gu)
    {
        // Unlike the name search in drawElement, this match on gameUnitID is case-sensitive.
        if (search != string.Empty && !gu.gameUnitID.Contains(search))
            return;

        // A clear background leaves external rows untinted by selection or pending-parent colors.
        GUI.backgroundColor = Color.clear;
        GUILayout.BeginHorizontal();
        if (gu.connector.logicGraph != null)
        {
            // The graph icon opens the unit's logic graph; units without one get an empty 20x20
            // box so the labels stay aligned.
            if (GUILayout.Button(EditorGui.Self.subTools[1], style, GUILayout.Width(20), GUILayout.Height(20)))
            {
                openGraph(gu.connector);
            }
        }
        else
        {
            GUILayout.Box(string.Empty, style, GUILayout.Width(20), GUILayout.Height(20));
        }

        GUILayout.Space(5);

        GUILayout.Button(gu.gameUnitID, style);

        GUILayout.EndHorizontal();
    }

    void drawElement(SceneObject go, int depth = 0, bool last = false)
    {
        // Pushed before drawing and popped at the end, with the child recursion in between, so
        // while a row is drawn the stack holds one flag per level from its root row down to it.
        isLastChildStack.Push(last);

        Texture h = h1;
        if (last)
        {
            h = h2;
        }

        // Objects pending a parent are tinted red and selected objects blue; the color is reset to
        // white at the end.
        if (toParent.Contains(go.gameObject))
            GUI.backgroundColor = new Color(1, 0.298f, 0.27f);
        else if (EditorGui.Self.selectedObjects.Contains(go.gameObject))
        {
            GUI.backgroundColor = new Color(0.5f, 0.5f, 1);
        }
        else
            GUI.backgroundColor = Color.clear;

        GamePrefab prefab = go.GetComponent<GamePrefab>();
        GameUnitConnector gc = go.GetComponent<GameUnitConnector>();

        // Without a GamePrefab the row is treated as a game unit whose GameUnitConnector supplies
        // the label; otherwise the prefab branch below titles the row with the object name.
        if (prefab == null)
        {
            // Search is case-insensitive on the object name; a row that does not match is hidden,
            // but its children are still visited, so matching descendants stay listed.
            if (search == string.Empty || go.name.ToLower().Contains(search.ToLower()))
            {
                // The LABEL stat is the title; an empty or missing label falls back to the ID in
                // angle brackets.
                string title = gc.gameUnit.rpgUnit.objectStats["Generics"]["LABEL"].asString;
                if (title == null || title == string.Empty)
                    title = "<" + gc.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString + ">";

                GUILayout.BeginHorizontal();
                if (gc.logicGraph != null)
                {
                    if (GUILayout.Button(EditorGui.Self.subTools[1], style, GUILayout.Width(20), GUILayout.Height(20)))
                    {
                        openGraph(gc);
                    }
                }
                else
                {
                    GUILayout.Box(string.Empty, style, GUILayout.Width(20), GUILayout.Height(20));
                }

                if (search == string.Empty)
                {
                    // Tree connectors are drawn only when there is no search. ToArray lists the
                    // stack top first, so index 0 is this row and the loop skips the root's flag
                    // at Count-1. For a depth-2 row (Count 3), i=1 draws h3 if its parent is not a
                    // last child or blank space if it is, then i=0 draws h1 or h2 for the row
                    // itself; roots (Count 1) get no connectors.
                    for (int i = isLastChildStack.Count - 2; i >= 0; i--)
                    {
                        if (i == 0)
                            GUILayout.Box(h, style, GUILayout.Width(10), GUILayout.Height(20));
                        else
                        {
                            if (!isLastChildStack.ToArray()[i])
                                GUILayout.Box(h3, style, GUILayout.Width(10), GUILayout.Height(20));
                            else
                                GUILayout.Space(10);
                        }
                    }
                }

                GUILayout.Space(5);

                // The style is shared by every row, so the gray text for an inactive object is
                // undone right after its button.
                Color tc = style.normal.textColor;
                if (!gc.gameObject.activeSelf)
                    style.normal.textColor = new Color(0.9f, 0.9f, 0.9f);

                if (GUILayout.Button(title, style))
                {
                    EditorGui.Self.selectGameObject(gc.gameObject);
                }

                style.normal.textColor = tc;

                GUILayout.EndHorizontal();
            }
            childrensOf(gc.gameUnit, depth);
        }
        else
        {
            if (search == string.Empty || go.name.ToLower().Contains(search.ToLower()))
            {
                string title = go.name;
                // A prefab that also has a connector gets its ID in front of the name, as "<ID>
                // name".
                if (gc != null)
                    title = "<" + gc.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString + "> " + title;

                GUILayout.BeginHorizontal();
                if (gc != null && gc.logicGraph != null)
                {
                    if (GUILayout.Button(EditorGui.Self.subTools[1], style, GUILayout.Width(20), GUILayout.Height(20)))
                    {
                        openGraph(gc);
                    }
                }
                else
                {
                    GUILayout.Box(string.Empty, style, GUILayout.Width(20), GUILayout.Height(20));
                }

                if (search == string.Empty)
                {
                    for (int i = isLastChildStack.Count - 2; i >= 0; i--)
                    {
                        if (i == 0)
                            GUILayout.Box(h, style, GUILayout.Width(10), GUILayout.Height(20));
                        else
                        {
                            if (!isLastChildStack.ToArray()[i])
                                GUILayout.Box(h3, style, GUILayout.Width(10), GUILayout.Height(20));
                            else
                                GUILayout.Space(10);
                        }
                    }
                }

                GUILayout.Space(5);

                if (GUILayout.Button(title, style))
                {
                    EditorGui.Self.selectGameObject(prefab.gameObject);
                }

                GUILayout.EndHorizontal();
            }
            // Children are visited whether or not this prefab row matched the search.
            childrensOf(prefab, depth);
        }

        GUI.backgroundColor = Color.white;
        isLastChildStack.Pop();
    }

    /// <summary>
    /// Selects the object and switches the editor to sub-tool 1, the same index whose icon is shown
    /// on the graph buttons.
    /// </summary>
    void openGraph(GameUnitConnector connector)
    {
        EditorGui.Self.selectGameObject(connector.gameObject);
        EditorGui.Self.selectedSubTool = 1;
    }

    /// <summary>
    /// Completes a pending Parent: when the newly selected object is not one of the stored objects,
    /// each stored object is parented to it and the list is cleared; selecting one of the stored
    /// objects leaves the operation pending.
    /// </summary>
    public void onSelection()
    {
        GameObject go = EditorGui.Self.selectedObject;
        if (go != null && parentMode == true && toParent.Contains(go) == false)
        {
            parentMode = false;
            foreach (GameObject togo in toParent)
            {
                SceneManager.Self.ParentTo(togo.GetComponent<SceneObject>(), go);
            }

            toParent.Clear();
        }
    }
}
