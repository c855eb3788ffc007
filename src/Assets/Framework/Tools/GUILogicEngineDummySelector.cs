/*
 * Each time OnGui runs it draws a draggable window; DoWindow walks the scene's game units, keeps
 * those whose object is named LogicEngineDummy, and gives each a select button and a Del button
 * that asks for "yes" before EditorGui deletes it, while Add logic asks for a name and hands it to
 * EditorGui.AddSceneLogic.
 */
using System.IO;
using UnityEngine;

// the scene's logics: lists the scene's LogicEngineDummy units, opens, adds and deletes them
public class GUILogicEngineDummySelector
{
    public Rect windowRect = new Rect(5, 195, 250, 300);

    Vector2 scrollPosition = Vector2.zero;

    public void OnGui()
    {
        windowRect = GUI.Window(668, windowRect, DoWindow, new GUIContent("Scene logics", "SceneLogics"));
    }

    /// <summary>
    /// The AI file's name without folder or extension when one is set ("Logics/intro.json" gives
    /// "intro"), else the ID in the unit's Generics stats.
    /// </summary>
    string logicName(GameUnit gu)
    {
        if (!string.IsNullOrEmpty(gu.connector.aiFileName))
            return Path.GetFileNameWithoutExtension(gu.connector.aiFileName);
        return gu.rpgUnit.objectStats["Generics"]["ID"].asString;
    }

    void DoWindow(int windowID)
    {
        // Only the top 20 pixels drag the window; the width of 10000 covers any window size.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        // Walks a copy of the list, so the loop does not enumerate the live collection.
        foreach (GameUnit gu in SceneManager.Self.gameUnits.ToArray())
        {
            if (gu.gameObject.name != "LogicEngineDummy")
                continue;

            string name = logicName(gu);
            GUILayout.BeginHorizontal();
            if (EditorGui.Self.selectedObjects.Contains(gu.gameObject))
                GUI.backgroundColor = new Color(0.5f, 0.5f, 1);
            if (GUILayout.Button(name))
            {
                EditorGui.Self.selectGameObject(gu.gameObject);
            }
            // Back to white so the highlight tints only the name button, not Del or the rows after
            // it.
            GUI.backgroundColor = Color.white;
            if (GUILayout.Button("Del", GUILayout.Width(40)))
            {
                // Held for the confirmation callback, which runs later.
                GameUnit toDelete = gu;
                LEGUIHelper.openNameSelector("Delete " + name, delegate (string answer, object param)
                {
                    if (answer == "yes")
                    {
                        // The selection is dropped first, so it does not keep the object being
                        // deleted.
                        if (EditorGui.Self.selectedObjects.Contains(toDelete.gameObject))
                            EditorGui.Self.deselectGameObject();
                        EditorGui.Self.DeleteSceneLogic(toDelete);
                    }
                }, new string[] { "yes" });
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        if (GUILayout.Button("Add logic"))
        {
            LEGUIHelper.openNameSelector("New scene logic: select name", delegate (string name, object param)
            {
                EditorGui.Self.AddSceneLogic(name);
            });
        }
    }
}
