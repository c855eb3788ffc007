/*
 * Draws a draggable IMGUI window for picking several tile-map tiles at once and storing those
 * picks as named presets on disk. onGui draws the window only while isOpen is set. onWindow lays
 * out four parts: a column of type tabs, a grid of tile icon buttons for the chosen type, a strip
 * showing the current picks, and a row of preset buttons. Clicking an icon toggles it in
 * selectedTiles, which groups picks by tile type. Presets store only tile names, and applying one
 * rebuilds the whole selection from the tileset metadata.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class MultiselectTileWindow : EditorGui.EditorExtension
{
    public bool isOpen = false;
    private Rect windowRect = new Rect(0f, 0f, 400f, 400f);
    private Dictionary<string, Texture2D> icons = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Picks grouped by tile type. A key can remain with an empty list after its last tile is
    /// deselected. Within a list, select keeps each tile at most once.
    /// </summary>
    public Dictionary<TileMap3dManager.TileMetadata.Type, List<TileMap3dManager.TileMetadata>> selectedTiles = new Dictionary<TileMap3dManager.TileMetadata.Type, List<TileMap3dManager.TileMetadata>>();
    /// <summary>
    /// The tab whose tiles fill the icon grid. It is compared against each tile's type while
    /// drawing.
    /// </summary>
    private TileMap3dManager.TileMetadata.Type selectedTab = TileMap3dManager.TileMetadata.Type.ground;
    private Vector2 scrollPos = Vector2.zero;
    private Vector2 selectedScrollPos = Vector2.zero;
    private Vector2 presetsScrollPos = Vector2.zero;

    /// <summary>
    /// Preset file names with extension but no folder, as returned by Preset.getPresetsList. The
    /// list is refreshed after each save.
    /// </summary>
    private string[] presets = new string[0];

    public MultiselectTileWindow()
    {
        // Centers the window horizontally on the screen size at construction time. For example, a
        // 1920-wide screen gives x = 960 - 200 = 760.
        windowRect.x = (Screen.width / 2f) - (windowRect.width / 2f);
        windowRect.y = 100f;

        presets = Preset.getPresetsList();
    }

    public void onMouseDown()
    {
    }

    /// <summary>
    /// Returns null while the window is closed, so callers get no rectangles rather than an empty
    /// array.
    /// </summary>
    public Rect[] getWindowRects()
    {
        if (!isOpen)
        {
            return null;
        }
        return new Rect[] { windowRect };
    }

    public void onGui()
    {
        if (!isOpen)
        {
            return;
        }
        // The returned rect is stored back so that dragging the window persists across frames.
        windowRect = GUI.Window(88204, windowRect, onWindow, "Tiles");
    }

    private void select(TileMap3dManager.TileMetadata tile)
    {
        if (!selectedTiles.ContainsKey(tile.type))
        {
            selectedTiles.Add(tile.type, new List<TileMap3dManager.TileMetadata>());
        }

        if (!selectedTiles[tile.type].Contains(tile))
        {
            selectedTiles[tile.type].Add(tile);
        }
    }

    private void deselect(TileMap3dManager.TileMetadata tile)
    {
        if (isSelected(tile))
        {
            selectedTiles[tile.type].Remove(tile);
        }
    }

    private bool isSelected(TileMap3dManager.TileMetadata tile)
    {
        return selectedTiles.ContainsKey(tile.type) && selectedTiles[tile.type].Contains(tile);
    }

    /// <summary>
    /// Replaces the whole selection rather than merging with it. Unlike select, it adds tiles
    /// without checking for duplicates, so a name listed twice in the preset is added twice.
    /// </summary>
    private void applyPreset(Preset p)
    {
        selectedTiles.Clear();
        foreach (var tileName in p.tiles)
        {
            var tile = (TileMap3dManager.TileMetadata)TileMap3dManager.Self.tilesetsMetadata.tilesMetadatas[tileName];
            if (!selectedTiles.ContainsKey(tile.type))
            {
                selectedTiles.Add(tile.type, new List<TileMap3dManager.TileMetadata>());
            }
            selectedTiles[tile.type].Add(tile);
        }
    }

    private void onWindow(int id)
    {
        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical();

        // Kinds of tiles
        foreach (var type in System.Enum.GetValues(typeof(TileMap3dManager.TileMetadata.Type)))
        {
            // Skips the enum member whose underlying value is 0, so it never gets a tab.
            if (((int)type) == 0)
            {
                continue;
            }
            if (type.Equals(selectedTab))
            {
                // Tints only the active tab's button. The color is reset to white right after each
                // button so the tint does not leak to later controls.
                GUI.color = Color.green;
            }
            if (GUILayout.Button(type.ToString(), GUILayout.Width(80)))
            {
                selectedTab = (TileMap3dManager.TileMetadata.Type)type;
            }
            GUI.color = Color.white;
        }

        GUILayout.EndVertical();

        // Tileset content

        scrollPos = GUILayout.BeginScrollView(scrollPos);

        GUILayout.BeginVertical();

        // Counts icons in the current row. A horizontal group is opened at 0 and closed at 4,
        // giving rows of four icons across all tilesets.
        int displayedOnRow = 0;
        foreach (var tilesetName in TileMap3dManager.Self.tilesetsMetadata.tilesetMetadatas.Keys)
        {
            foreach (var tile in TileMap3dManager.Self.tilesetsMetadata.tilesetMetadatas[tilesetName].tiles)
            {
                if (tile.type != selectedTab)
                {
                    continue;
                }

                if (displayedOnRow == 0)
                {
                    GUILayout.BeginHorizontal();
                }

                drawTileButton(tile);
                displayedOnRow += 1;

                if (displayedOnRow == 4)
                {
                    displayedOnRow = 0;
                    GUILayout.EndHorizontal();
                }
            }
        }
        // Closes a partly filled last row. Starting from 1 to 3, the counter climbs to 4,
        // EndHorizontal is called once, and then 5 ends the loop. At 0 nothing is open and the
        // loop does not run.
        while (displayedOnRow > 0 && displayedOnRow <= 4)
        {
            if (displayedOnRow == 4)
            {
                GUILayout.EndHorizontal();
            }
            displayedOnRow += 1;
        }

        GUILayout.EndVertical();

        GUILayout.EndScrollView();

        GUILayout.EndHorizontal();


        // Current selection
        GUILayout.BeginHorizontal();

        GUILayout.Label("Selection", GUILayout.Width(80));
        selectedScrollPos = GUILayout.BeginScrollView(selectedScrollPos, GUILayout.Height(58));
        GUILayout.BeginHorizontal();
        foreach (var key in selectedTiles.Keys)
        {
            // Iterates over a copy because clicking a button here can deselect the tile and remove
            // it from this list. Changing a List during its own foreach would throw.
            var selection = selectedTiles[key].ToArray();
            foreach (var tile in selection)
            {
                drawTileButton(tile, 32, Color.white);
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();

            
        GUILayout.EndHorizontal();

        // Presets
        GUILayout.BeginHorizontal();

        GUILayout.Label("Presets", GUILayout.Width(80));
        presetsScrollPos = GUILayout.BeginScrollView(presetsScrollPos, GUILayout.Height(58));
        GUILayout.BeginHorizontal();
        foreach (var presetName in presets)
        {
            // Shows and loads presets by their name without the .preset extension, which matches
            // the name that Preset.load expects.
            if (GUILayout.Button(Path.GetFileNameWithoutExtension(presetName)))
            {
                applyPreset(Preset.load(Path.GetFileNameWithoutExtension(presetName)));
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();

        if (GUILayout.Button("+"))
        {
            // Saving happens later, inside the name selector's callback. The presets list is
            // therefore refreshed only once a name has been chosen.
            LEGUIHelper.openNameSelector("name", delegate(string name, object param)
                {
                    saveNewPreset(name);
                });
        }

        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if (GUILayout.Button("Close", GUILayout.Width(100)))
        {
            isOpen = false;
        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Flattens the selection into tile names, in dictionary key order and then list order, and
    /// writes them under the given name, overwriting any existing file with that name.
    /// </summary>
    private void saveNewPreset(string name)
    {
        var preset = new Preset();
        List<string> tiles = new List<string>();
        foreach(var key in selectedTiles.Keys)
        {
            foreach(var tile in selectedTiles[key])
            {
                tiles.Add(tile.name);
            }
        }
        preset.tiles = tiles.ToArray();
        preset.save(name);

        presets = Preset.getPresetsList();
    }

    /// <summary>
    /// Draws one square toggle button for a tile. By default it is 64 pixels and tinted green when
    /// selected; the selection strip passes 32 pixels and white, so no tint shows there.
    /// </summary>
    private void drawTileButton(TileMap3dManager.TileMetadata tile, int size = 64, Color? selectionColor = null)
    {
        if (!selectionColor.HasValue)
        {
            selectionColor = Color.green;
        }

        // Icons are loaded from Resources under "Preview/<tile name>" once per name and cached.
        // Whatever the load returns, including null, is kept and reused.
        if (!icons.ContainsKey(tile.name))
        {
            string texturePath = "Preview/" + tile.name;
            icons.Add(tile.name, (Texture2D)Resources.Load(texturePath, typeof(Texture2D)));
        }
        if (isSelected(tile))
        {
            GUI.color = selectionColor.Value;
        }
        if (GUILayout.Button(new GUIContent(icons[tile.name], tile.name), GUILayout.Width(size), GUILayout.Height(size)))
        {
            if (isSelected(tile))
            {
                deselect(tile);
            }
            else
            {
                select(tile);
            }
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Preset
    /// 
    /// Contains a serialized list of a selection of tiles.
    /// Serialization is done with System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
    /// It is provided as a Binder so that older version of the preset can work with the editor tool
    /// if we need to update properties later for the whole "framework".
    /// </summary>
    [System.Serializable]
    public class Preset
    {
        public string[] tiles;

        public Preset()
        {
        }

        public static Preset load(string name)
        {
            // Opens the file for reading only; a missing preset file makes File.Open throw. The
            // stream is closed only after deserialization succeeds.
            Stream fileStream = File.Open(Application.streamingAssetsPath + "/editorTilePresets/" + name + ".preset", FileMode.Open, FileAccess.Read);
            var formatter = new BinaryFormatter();
            formatter.Binder = new VersionDeserializationBinder();
            Preset preset = (Preset)formatter.Deserialize(fileStream);
            fileStream.Close();

            return preset;
        }

        public void save(string name)
        {
            if (!Directory.Exists(Application.streamingAssetsPath + "/editorTilePresets"))
            {
                Directory.CreateDirectory(Application.streamingAssetsPath + "/editorTilePresets");
            }

            // FileMode.Create replaces an existing preset with the same name.
            Stream fileStream = File.Open(Application.streamingAssetsPath + "/editorTilePresets/" + name + ".preset", FileMode.Create);
            var formatter = new BinaryFormatter();
            formatter.Binder = new VersionDeserializationBinder();
            formatter.Serialize(fileStream, this);
            fileStream.Close();
        }

        public static string[] getPresetsList()
        {
            // With no preset folder yet, an empty list is returned instead of letting
            // Directory.GetFiles throw.
            if (!Directory.Exists(Application.streamingAssetsPath + "/editorTilePresets"))
            {
                return new string[0];
            }

            var presets = Directory.GetFiles(Application.streamingAssetsPath + "/editorTilePresets", "*.preset");

            for(int i = 0; i < presets.Length; i++)
            {
                // Strips the folder path so that only file names, still carrying ".preset", are
                // kept.
                presets[i] = Path.GetFileName(presets[i]);
            }

            return presets;
        }
    }
}
