/*
 * Shows a draggable modal list of scene game units and reports the chosen unit's ID through a
 * callback. A caller creates it with open, which builds a host GameObject and stores the filter,
 * preselected ID, callback and mode. Start loads the unit array and groups "LogicEngineDummy"
 * units under their root ScenePrefab, a grouping that window draws only in logic-graph mode.
 * window redraws the rows on every GUI pass; Ok passes the selected ID and the caller's param to
 * the callback, and both Ok and Cancel destroy the host object.
 */
using System.Collections.Generic;


using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class GUISceneGameUnitSelector : MonoBehaviour
{
    /// <summary>
    /// Receives the chosen unit's ID and the param object that was given to open.
    /// </summary>
    public delegate void OnSelection(string id, object param);

    OnSelection onSelection;

    GameUnitConnector[] gUnits;

    int width = 300, height = 400;
    Rect windowRect;
    Vector2 scrollPos;

    /// <summary>
    /// ID of the highlighted row; empty means nothing is chosen, which keeps Ok from firing the
    /// callback.
    /// </summary>
    string selected = string.Empty;

    string filter;
    object param;

    bool logicGraphOnly;

    public GUISkin skin;

    /// <summary>
    /// Logic prefabs List and GameUnits Dictionary
    /// </summary>
    Dictionary<ScenePrefab, List<GameUnitConnector>> prefabsLogic = new Dictionary<ScenePrefab, List<GameUnitConnector>>();

    /// <summary>
    /// Values are stored before Unity calls Start on the new component, which happens on a later
    /// frame, so Start sees the filter and mode set here.
    /// </summary>
    public static GUISceneGameUnitSelector open(string selected, string filter, OnSelection onSelection, object param, bool logicGraphOnly)
    {
        GameObject go = new GameObject("SceneGameUnitSelector");
        GUISceneGameUnitSelector gs = go.AddComponent<GUISceneGameUnitSelector>();
        gs.onSelection = onSelection;
        gs.filter = filter;
        gs.selected = selected;
        gs.param = param;
        gs.logicGraphOnly = logicGraphOnly;
        return gs;
    }

    void Start()
    {
        // Centers the window: on a 1920x1080 screen with the 300x400 size, the top-left corner
        // lands at (810, 340).
        windowRect = new Rect(Screen.width / 2f - width / 2f, Screen.height / 2f - height / 2f, width, height);

        // A non-empty filter asks the scene manager for units registered under it; an empty filter
        // lists the RPG units instead.
        if (filter != string.Empty)
        {
            gUnits = SceneManager.Self.getRegisteredGameunits(filter);
        }
        else
        {
            gUnits = SceneManager.Self.getRpgUnits();
        }

        // With no units, prefabsLogic stays empty and window draws only the Cancel and Ok buttons.
        if (gUnits == null)
        {
            return;
        }

        //parse prefabsLogic

        foreach (GameUnitConnector unit in gUnits)
        {
            // Units under a root ScenePrefab are only candidates for the grouped child lists;
            // units without one are drawn at top level by window.
            ScenePrefab parent = SceneManager.Self.GetRootScenePrefab(unit.transform);
            if (parent != null)
            {
                //logic only
                if (logicGraphOnly && unit.logicGraph == null)
                    continue;
                //dummy only
                if (unit.gameUnit.gameUnitID != "LogicEngineDummy")
                    continue;

                // The first unit found for a prefab creates its list and later ones append, so
                // each list keeps gUnits order.
                if (!prefabsLogic.ContainsKey(parent))
                    prefabsLogic.Add(parent, new List<GameUnitConnector>());

                prefabsLogic[parent].Add(unit);
            }
        }
    }


    void OnGUI()
    {
        if (skin != null)
            GUI.skin = skin;

        // Modal, so other GUI windows are blocked while the selector is open; assigning the
        // returned rect keeps any drag.
        windowRect = GUI.ModalWindow(300133, windowRect, window, "GameUnits");
    }

    void window(int wId)
    {
        // Only the top 20 pixels act as a drag handle, so the rows below still take clicks.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        if (skin != null)
            GUI.skin = skin;

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        GUILayout.BeginVertical();

        if (gUnits != null)
            foreach (GameUnitConnector unit in gUnits)
            {
                // A unit carrying its own ScenePrefab component is a prefab row, which logic mode
                // keeps even without a logic graph.
                ScenePrefab prefab = unit.GetComponent<ScenePrefab>();
                if (logicGraphOnly && unit.logicGraph == null && prefab == null)
                    continue;

                // Units nested inside a root prefab are skipped here; in logic mode their dummies
                // appear indented under the prefab row instead.
                if (SceneManager.Self.GetRootScenePrefab(unit.transform) != null)
                    continue;

                if (!logicGraphOnly && unit.gameUnit.gameUnitID == "LogicEngineDummy")
                    continue;

                //unit ID
                string id = unit.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString;

                //text
                string title = EditorGui.Self.getGameUnitLabel(unit.gameUnit);
                if (title == null || title == string.Empty)
                    title = "<" + id + ">";

                //do not select on dummy click
                bool select = true;
                // Dummy rows can be chosen but do not move the camera; their title is the
                // extension part of the ID, so an ID like "Town.Main" shows as "[SCENE].Main".
                if (unit.gameUnit.gameUnitID == "LogicEngineDummy")
                {
                    select = false;
                    title = "[SCENE]" + Path.GetExtension(unit.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString);
                }

                //select color
                if (selected == id)
                    GUI.color = Color.green;


                // In logic mode a ScenePrefab unit is a plain label acting as a header and cannot
                // be selected.
                if (logicGraphOnly && unit.gameUnit.gameUnitID == "ScenePrefab")
                {
                    GUILayout.Label(title);
                }
                else
                {
                    if (GUILayout.Button(title))
                    {
                        //select this unit
                        selected = id;
                        if (select)
                        {
                            EditorGui.Self.FocusCameraOnGameObject(unit.gameObject);
                        }
                    }
                }

                // Reset so the green highlight does not carry into the next row.
                GUI.color = Color.white;

                //draw this unit's child GameUnit list
                if (logicGraphOnly && prefab != null && prefabsLogic.ContainsKey(prefab))
                {
                    // Each grouped dummy becomes a button labeled with the extension part of its
                    // ID; pressing it selects that ID and focuses the camera on the parent row's
                    // object.
                    foreach (GameUnitConnector unit2 in prefabsLogic[prefab])
                    {
                        //unit ID
                        string id2 = unit2.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString;

                        GUILayout.BeginHorizontal();

                        GUILayout.Space(20);

                        //select color
                        if (selected == id2)
                            GUI.color = Color.green;

                        if (GUILayout.Button(Path.GetExtension(id2)))
                        {
                            //select this unit
                            selected = id2;
                            EditorGui.Self.FocusCameraOnGameObject(unit.gameObject);
                        }

                        GUI.color = Color.white;

                        GUILayout.EndHorizontal();
                    }
                }
            }
        GUILayout.EndVertical();
        GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Cancel"))
        {
            Destroy(this.gameObject);
        }
        // The button is evaluated first so it is drawn on every pass; a click is ignored while
        // nothing is selected.
        if (GUILayout.Button("Ok") && selected != string.Empty)
        {
            onSelection(selected, param);
            Destroy(this.gameObject);
        }
        GUILayout.EndHorizontal();
    }


}
