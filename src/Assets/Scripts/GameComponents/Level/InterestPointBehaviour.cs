/*
 * Keeps a list of string tags on a level object and stores them in scene save data as one
 * comma-joined string, which is split back into the list on load. The tags are shown one per line
 * on a child TextMesh, and an editor window lets a user add a typed tag or remove a tag by
 * clicking it. After a scene load the point looks up the RoomBehaviour under its own root scene
 * prefab and registers itself there.
 */
using UnityEngine;
using System.Collections.Generic;

public class InterestPointBehaviour : MonoBehaviour
{
    [HideInInspector]
    public List<string> tags = new List<string>();

    /// <summary>
    /// Each tag gets a trailing comma, so ["door","exit"] gives "door,exit," and an empty list
    /// gives an empty string; OnLoadScene splits with RemoveEmptyEntries, so the trailing comma
    /// yields no extra tag.
    /// </summary>
    public string getTagsString()
    {
        string final = string.Empty;
        foreach (string s in tags) final += s + ",";
        return final;
    }

    void Start()
    {
        refresh();
    }

    void OnSceneLoaded()
    {
        // Each step of the lookup is null-checked; if any step finds nothing, the point is never
        // registered and room stays null.
        if (SceneManager.Self != null)
        {
            ScenePrefab root = SceneManager.Self.GetRootScenePrefab(transform);
            if (root != null)
            {
                RoomBehaviour room = root.GetComponentInChildren<RoomBehaviour>();
                if (room != null)
                {
                    this.room = room;
                    room.registerInterestPoint(this);
                }
            }
        }
    }

    public void OnSaveScene(SavedataProperties properties)
    {
        string tags = getTagsString();
        properties.setString("InterestPoint.tags", tags);
    }

    public void OnLoadScene(SavedataProperties properties)
    {
        // A missing key returns null and keeps the current tags, while a stored empty string
        // splits into an empty list.
        string tags = properties.getString("InterestPoint.tags", null);
        if (tags != null)
        {
            this.tags = new List<string>(tags.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
        }
        refresh();
    }

    RoomBehaviour room;
    Texture2D blankTexture;
    Rect windowRect = new Rect(100, 100, 400, 600);
    int tagType;
    Vector2 scrollPos = Vector2.zero;
    string filter = string.Empty;
    static System.Comparison<string> acp;

    void refresh()
    {
        // The label is updated only while EditorGui.Self exists; it writes one tag per line into
        // the first TextMesh among the children.
        if (EditorGui.Self == null) return;
        string fullTxt = string.Empty;
        foreach (string str in tags)
        {
            fullTxt += str + "\n";
        }
        transform.GetComponentInChildren<TextMesh>().text = fullTxt;
    }

    public void OnEditorGUI()
    {
        // windowRect is written back on every call so that a drag carries over to the next GUI
        // pass.
        windowRect = GUI.Window(674, windowRect, window, "InterestPoint");
    }

    void window(int id)
    {
        // Only the top 20 pixels, across the whole width, act as the drag handle.
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUILayout.BeginVertical();


        GUILayout.BeginHorizontal();
        GUILayout.Label("Add:");
        filter = GUILayout.TextField(filter, GUILayout.ExpandWidth(true));
        if (GUILayout.Button("add"))
        {
            // The typed text is added as is, even when empty or already present; empty tags are
            // hidden in the list below.
            tags.Add(filter);
            filter = string.Empty;
            refresh();
        }
        GUILayout.EndHorizontal();

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Tags: ");

        GUILayout.BeginVertical();
        // The loop runs over a sorted copy so that removing from tags inside it cannot change the
        // sequence being walked, and buttons appear alphabetically whatever the insertion order.
        string[] toCycle = tags.ToArray();
        System.Array.Sort<string>(toCycle, (x, y) => string.Compare(x, y));
        for (int i = 0; i < toCycle.Length; i++)
        {
            if (toCycle[i].Length != 0)
            {
                if (GUILayout.Button(toCycle[i]))
                {
                    // List.Remove drops only the first match, so a tag added twice needs one click
                    // per copy.
                    tags.Remove(toCycle[i]);
                    refresh();
                }
            }
        }
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
        refresh();
        GUILayout.EndScrollView();

        GUILayout.EndVertical();
    }
}
