/*
 * Draws a vertical list of clickable entries in Unity's immediate-mode GUI and returns the picked
 * index, so the caller must store the result and pass it back on the next OnGUI pass. Each
 * overload funnels into one of two workers, one for GUIContent and one for strings. The style
 * defaults to the current skin's "Label" style and the double-click callback defaults to null.
 */
using UnityEngine;

public class GUILayoutx {
    public delegate void DoubleClickCallback(int index);

    public static int SelectionList(int selected, GUIContent[] list)
    {
        return SelectionList(selected, list, "Label", null);
    }

    public static int SelectionList(int selected, GUIContent[] list, GUIStyle elementStyle)
    {
        return SelectionList(selected, list, elementStyle, null);
    }

    public static int SelectionList(int selected, GUIContent[] list, DoubleClickCallback callback)
    {
        return SelectionList(selected, list, "Label", callback);
    }

    /// <summary>
    /// Runs once per GUI event. Each entry reserves a layout rect. A mouse-down with one click
    /// selects the entry, while a mouse-down with two clicks fires the callback without changing
    /// the selection. Repaint draws the entry with its hover and on states. Using the event stops
    /// later controls from reacting to it too.
    /// </summary>
    public static int SelectionList(int selected, GUIContent[] list, GUIStyle elementStyle, DoubleClickCallback callback)
    {
        for(int i = 0; i < list.Length; i++) {
            Rect selectionRect = GUILayoutUtility.GetRect(list[i], elementStyle);
            bool contains = selectionRect.Contains(Event.current.mousePosition);
            if(contains && Event.current.type != EventType.repaint)
                Debug.Log("hover " + Event.current.type.ToString() + " " + Event.current.clickCount);
            if(contains && Event.current.type == EventType.mouseDown && Event.current.clickCount == 1) {
                selected = i;
                Event.current.Use();
            } else if(contains && callback != null && Event.current.type == EventType.mouseDown && Event.current.clickCount == 2) {
                callback(i);
                Event.current.Use();
            } else if(Event.current.type == EventType.repaint) {
                elementStyle.Draw(selectionRect, list[i], contains, false, i == selected, false);
            }
        }

        return selected;
    }

    // ============

    public static int SelectionList(int selected, string[] list)
    {
        return SelectionList(selected, list, "Label", null);
    }

    public static int SelectionList(int selected, string[] list, GUIStyle elementStyle)
    {
        return SelectionList(selected, list, elementStyle, null);
    }

    public static int SelectionList(int selected, string[] list, DoubleClickCallback callback)
    {
        return SelectionList(selected, list, "Label", callback);
    }

    /// <summary>
    /// Unlike the GUIContent version, any mouse-down selects, so a double click first selects the
    /// entry. The callback then fires on the mouse-up that carries a click count of two.
    /// </summary>
    public static int SelectionList(int selected, string[] list, GUIStyle elementStyle, DoubleClickCallback callback)
    {
        for(int i = 0; i < list.Length; i++) {
            Rect selectionRect = GUILayoutUtility.GetRect(new GUIContent(list[i]), elementStyle);
            bool contains = selectionRect.Contains(Event.current.mousePosition);
            if(contains && Event.current.type == EventType.mouseDown) {
                selected = i;
                Event.current.Use();
            } else if(contains && callback != null && Event.current.type == EventType.mouseUp && Event.current.clickCount == 2) {
                callback(i);
                Event.current.Use();
            } else if(Event.current.type == EventType.repaint) {
                elementStyle.Draw(selectionRect, list[i], contains, false, i == selected, false);
            }
        }

        return selected;
    }
}
