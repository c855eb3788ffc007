/*
 * Shows an IMGUI window listing the tile types found in the current tile selection. The user
 * toggles which types to delete, and DELETE passes them to deleteFromSelection, either for all
 * layers or only at the editor grid's current height. The type list is rebuilt on every draw,
 * while chosen types persist until a delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// A window for deleting the selected tiles by type.
/// </summary>
public class DeleteTilesWindow : EditorGui.EditorExtension {
    private bool allLayers = false;

    public bool isOpen = false;

    private Rect windowRect = new Rect(0, 0, 200, 400);
    private Vector2 scrollPos = Vector2.zero;

    private HashSet<string> selectedTypes = new HashSet<string>();

    public DeleteTilesWindow() : base() {
        // The window is centred horizontally using the screen width at construction time.
        windowRect.x = (Screen.width / 2f) - (windowRect.width / 2);
        windowRect.y = 100;
    }

    public void onMouseDown() { }

    public Rect[] getWindowRects() {
        // A closed window reports null rather than an empty array.
        if (!this.isOpen)
            return null;
        return new Rect[] {
            windowRect
        };
    }

    public void onGui() {
        if (!this.isOpen)
            return;

        // The fixed window id is 88205. GUI.Window returns the dragged rect, and storing it back
        // keeps the window's position between frames.
        windowRect = GUI.Window(88205, windowRect, onWindow, "Tiles");
    }

    private void onWindow(int id) {
        // The very wide rect makes the top 15 pixels draggable across the whole title bar.
        GUI.DragWindow(new Rect(0, 0, 10000, 15));
        GUILayout.BeginVertical();


        var all = new HashSet<string>();
        foreach (var s in TileMap3dManager.Self.selectedTiles)
        {
            var lst = TileMap3dManager.Self.getTiles(s.x, s.y);
            // Selected cells with no tile list are skipped. The set collapses duplicate types
            // across cells.
            if (lst == null)
                continue;
            foreach (var t in lst)
            {
                if (!all.Contains(t.type))
                    all.Add(t.type);
            }
        }

        GUILayout.Label("Select types:");

        this.scrollPos = GUILayout.BeginScrollView(this.scrollPos);
        foreach (string type in all) {
            string n = type;
            // Only the label changes to "none"; the selection key stays the empty string.
            if (type == string.Empty)
                n = "none";
            GUILayout.BeginHorizontal();
            GUILayout.Space(20);

            if (selectedTypes.Contains(type))
            {
                // The green tint marks a selected type and is reset to white after the button, so
                // it does not spread to later rows.
                GUI.color = Color.green;
            }

            if (GUILayout.Button(n)) {
                if (!selectedTypes.Contains(type))
                {
                    selectedTypes.Add(type);
                }
                else
                {
                    selectedTypes.Remove(type);
                }
            }
            GUI.color = Color.white;
            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        allLayers = GUILayout.Toggle(allLayers, "All layers");

        GUILayout.Space(10);
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("DELETE TILES")) {
            isOpen = false;

            var a = new string[this.selectedTypes.Count];
            this.selectedTypes.CopyTo(a);

            if (allLayers)
            {
                TileMap3dManager.Self.deleteFromSelection(a);
            }
            else
            {
                // Only tiles on the layer at the editor grid's height, cast to short, are deleted.
                TileMap3dManager.Self.deleteFromSelection(a, (short)EditorGui.Self.editorGrid.position.y);
            }

            // The choices reset after a delete, whereas Cancel only closes the window and keeps
            // them.
            allLayers = false;
            selectedTypes.Clear();
        }

        if (GUILayout.Button("Cancel")) {
            isOpen = false;
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

}
