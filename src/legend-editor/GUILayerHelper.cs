/*
 * Counts how many scene objects carry each tag through registerTag and deregisterTag, and lists
 * the tags as toggles in a window. Turning a tag off disables the Renderers under every
 * GameObjectTag with that tag, and apply does the same for an object added later. Objects stay
 * active; only their rendering is switched.
 */
using System.Collections.Generic;
using UnityEngine;

// the editor's layers: the tags the scene's objects carry (GameObjectTag), each one shown or hidden
public class GUILayerHelper
{
    public static GUILayerHelper Self;

    public Rect windowRect;

    // how many objects of the scene carry each tag
    private Dictionary<string, int> tags = new Dictionary<string, int>();
    private List<string> hiddenTags = new List<string>();

    public GUILayerHelper()
    {
        // The last helper constructed becomes Self.
        Self = this;
        float width = 145f;
        windowRect = new Rect(Screen.width - width - 250f, Screen.height - 50f, width, 50f);
    }

    public void registerTag(string tag)
    {
        if (!tags.ContainsKey(tag))
            tags[tag] = 0;
        tags[tag]++;
    }

    public void deregisterTag(string tag)
    {
        if (!tags.ContainsKey(tag))
            return;
        tags[tag]--;
        // At zero the tag leaves the window, but hiddenTags still keeps it, so an object
        // registered with that tag again is hidden by apply as before.
        if (tags[tag] <= 0)
            tags.Remove(tag);
    }

    // gives a new object the visibility of its layers
    public void apply(GameObject go)
    {
        // Passing true takes in inactive children too.
        foreach (GameObjectTag t in go.GetComponentsInChildren<GameObjectTag>(true))
        {
            show(t, !hiddenTags.Contains(t.tag));
        }
    }

    private void show(GameObjectTag t, bool visible)
    {
        foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = visible;
        }
    }

    private void setVisible(string tag, bool visible)
    {
        if (visible)
            hiddenTags.Remove(tag);
        else if (!hiddenTags.Contains(tag))
            hiddenTags.Add(tag);

        foreach (GameObjectTag t in Object.FindObjectsOfType<GameObjectTag>())
        {
            if (t.tag == tag)
                show(t, visible);
        }
    }

    public bool MouseHover()
    {
        // Input.mousePosition counts y from the bottom and GUI rects count it from the top, hence
        // the flip.
        Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        return windowRect.Contains(mp);
    }

    public void OnGui()
    {
        // The window grows with the tag count and stays on the screen's bottom edge. E.g. 3 tags
        // give a height of 85 and y = Screen.height - 85.
        float height = 25f + 20f * tags.Count;
        windowRect = new Rect(windowRect.x, Screen.height - height, windowRect.width, height);
        windowRect = GUI.Window(670, windowRect, DoWindow, new GUIContent("Layers", "Layers"));
    }

    private void DoWindow(int windowID)
    {
        GUILayout.BeginVertical();
        foreach (string tag in new List<string>(tags.Keys))
        {
            bool visible = !hiddenTags.Contains(tag);
            bool toggled = GUILayout.Toggle(visible, tag + " (" + tags[tag] + ")");
            if (toggled != visible)
                setVisible(tag, toggled);
        }
        GUILayout.EndVertical();
    }
}
