/*
 * Places game units at one marked point in a room, and lets the room editor configure that point.
 * In play, `OnSceneLoaded` hooks `spawn` to the tile map's load-complete event. `spawn` asks
 * `getSpanwedObjectID` to roll the spawn chance and pick unit metadata from the categorizer's
 * sets. It creates, rotates and registers each unit with the base class, which watches for their
 * removal. In the editor, `OnEditorGUI` draws a settings window and a preset window. Settings are
 * saved and loaded through `SavedataProperties`, either with the scene or as `.preset` files under
 * streaming assets, and `refresh` updates the visible markers after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[LogicEngineClass]
public class RoomSingleSpawnPointBehaviour : RoomSpawnPointBehaviour
{
    public Transform rotationMarker;
    public GameObject bossMarker;

    [HideInInspector]
    public string preset = string.Empty;
    [HideInInspector]
    public bool forceSpawn = false;
    [HideInInspector]
    public bool boss = false;
    [HideInInspector]
    public float spawnPercentual = 100;
    [HideInInspector]
    public GUSingleSpawnMetadata.Mode mode;
    [HideInInspector]
    public List<string> gameUnitCategories = new List<string>();
    [HideInInspector]
    public float rotation = 0;
    [HideInInspector]
    public int tierModifier = 0;
    [HideInInspector]
    public Color color = Color.red;

    /// <summary>
    /// Editor-only GUI state. It lives per instance and is never saved.
    /// </summary>
    Rect windowRect = new Rect(100, 100, 400, 600);
    Rect presetWindowRect = new Rect(550, 100, 400, 600);
    Vector2 scrollPos = Vector2.zero;
    string filter = string.Empty;
    Vector2 presetScroll = Vector2.zero;
    string newPreset = string.Empty;
    Material material;
    Texture2D blankTexture;

    int tagType;

    /// <summary>
    /// File names, extension included, of the `.preset` files on disk. The field is static, so all
    /// spawn points share it. `refresh` reads it, so it must be filled by `refreshPresets` (called
    /// from `Awake`) before the first `refresh`.
    /// </summary>
    private static string[] presets = null;

    override public bool isPack()
    {
        return false;
    }

    /// <summary>
    /// Builds the category list as one string with a comma after every entry, for example
    /// ["orc","boss"] gives "orc,boss,". An empty list gives an empty string. `OnLoadScene` splits
    /// with RemoveEmptyEntries, so the trailing comma does not come back as an empty category.
    /// </summary>
    public string getGameUnitCategoriesString()
    {
        string data = string.Empty;

        foreach (string tag in gameUnitCategories)
        {
            data += tag + ",";
        }
        return data;
    }

    /// <summary>
    /// Runs only in play, when neither the room editor nor the editor GUI exists. With a level
    /// generator present, the point removes itself at once. Otherwise `spawn` waits until the tile
    /// map has finished loading.
    /// </summary>
    void OnSceneLoaded()
    {
        if (RoomEditorBehaviour.Self == null && EditorGui.Self == null)
        {
            if (LevelGeneratorBehaviour.Self != null)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                TileMap3dManager.Self.onLoadComplete += spawn;
            }
        }
    }

    override protected void spawn()
    {
        // Sets the base `spawned` flag, so the base `Update` starts checking whether all units are
        // gone.
        base.spawn();
        List<GUMetadata> getItems = new List<GUMetadata>();
        float spawnCost = 1;
        {
            // Passes the level's tier and signature tags together with this point's settings. The
            // position is raised one unit in the metadata, but units are created at the point's
            // own position.
            if (getSpanwedObjectID(new GUSingleSpawnMetadata(transform.position + Vector3.up, rotation, mode, forceSpawn, boss, spawnPercentual, getGameUnitCategoriesString(), tierModifier), BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset, getItems, out spawnCost))
            {
                if (getItems == null)
                {
                    Debug.LogError("Null object generated!");
                    return;
                }
                for (int i = 0; i < getItems.Count; i++)
                {
                    Vector3 position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                    GameUnit unit = ObjectController.create(getItems[i], position, null);
                    // Turns each unit about the vertical axis by `rotation` degrees, the same
                    // angle the editor's rotation marker shows.
                    unit.connector.transform.Rotate(0, rotation, 0);
                    if (boss)
                    {
                        unit.tag("bossEncounter");
                    }
                    // Registers the unit so the base class can tell when every spawned unit has
                    // been removed.
                    addGameUnitToCount(unit);
                }
            }
        }
    }

    /// <summary>
    /// Does its setup only when the editor GUI exists. It takes the material of the sign child
    /// named "0" so `refresh` can tint it, and loads the preset list that `refresh` needs.
    /// </summary>
    private void Awake()
    {
        if (EditorGui.Self == null)
        {
            return;
        }
        Transform signTransform = transform.FindChild("0");
        material = signTransform.gameObject.GetComponent<MeshRenderer>().material;
        refreshPresets();
    }

    private void OnDestroy()
    {
        if (RoomEditorBehaviour.Self != null)
        {
            RoomEditorBehaviour.Self.spawnPoints.Remove(this);
        }
    }

    /// <summary>
    /// Returns false only when the chance roll fails and `forceSpawn` is off. A true result means
    /// the roll passed, not that a unit was found. When the chosen set is empty, it logs a warning
    /// and adds nothing to the caller's list, so `spawn`'s loop runs zero times. The effective tier
    /// is the level tier plus the point's modifier, for example tier 3 with modifier -1 gives 2.
    /// </summary>
    public static bool getSpanwedObjectID(GUSingleSpawnMetadata spawn, int tier, string startingTags, List<GUMetadata> outMetadata, out float spawnCostMod)
    {
        int spawnTier = tier + spawn.tierModifier;
        spawnCostMod = 1;
        if(!spawn.forceSpawn)
        {
            // With whole-number arguments, `Random.Range` returns 0 to 99. With a chance of 30,
            // rolls 0–30 pass and 31–99 fail.
            float chance = UnityEngine.Random.Range(0, 100);
            if(chance > spawn.spawnPercentage)
            {
                outMetadata = null;
                return false;
            }
        }
        GUSet set = new GUSet();
        switch (spawn.mode)
        {
            // Override ignores the level's tags and needs units matching all of the point's
            // categories at the tier.
            case GUSingleSpawnMetadata.Mode.@override:
                set = GameUnitCategorizer.getSetByTier(
                    spawnTier, spawn.categories, setsExtractMode.AND);
                break;
            case GUSingleSpawnMetadata.Mode.intersection:
                // Intersection and union drop the tier to 0 when any of the level's tags matches
                // the special-tier option. Intersection then takes units matching any level tag
                // and keeps only those that also match all of the point's categories.
                if(startingTags.Split(',').matchOne(GameOptions.Self.spawnSpecialTier))
                {
                    spawnTier = 0;
                }
                set = GameUnitCategorizer.getSetByTier(
                    spawnTier, startingTags, setsExtractMode.OR);
                set = set.getByTags(string.Join(",", spawn.categories), setsExtractMode.AND);
                break;
            case GUSingleSpawnMetadata.Mode.union:
                if (startingTags.Split(',').matchOne(GameOptions.Self.spawnSpecialTier))
                {
                    spawnTier = 0;
                }
                set = GameUnitCategorizer.getSetByTier(
                    spawnTier, startingTags, setsExtractMode.OR);
                // Union adds the units matching all of the point's categories to the units
                // matching any level tag.
                GUSet set2 = GameUnitCategorizer.getSetByTier(
                    spawnTier, spawn.categories, setsExtractMode.AND);
                set.merge(set2);
                break;
        }

        GUMetadata metadata = set.extractRandomElement();
        if (metadata == null)
        {
            Debug.LogWarning("SPAWN LIST EMPTY FOR SETTING: " + string.Join(",", spawn.categories) + " " + logicModeParsingForErrorLog(spawn.mode) + " " + startingTags + " at rolled tier: " + spawnTier);
            outMetadata = null;
        }
        else
        {
            outMetadata.Add(metadata);
        }
        return true;
    }
    /// <summary>
    /// Gives a readable mode name for the warning above. Values outside the three modes show as
    /// "&lt;ERROR&gt;".
    /// </summary>
    private static string logicModeParsingForErrorLog(GUSingleSpawnMetadata.Mode mode)
    {
        switch (mode)
        {
            default:
                return "<ERROR>";
            case GUSingleSpawnMetadata.Mode.@override:
                return "<OVERRIDE>";
            case GUSingleSpawnMetadata.Mode.intersection:
                return "<INTERSECT>";
            case GUSingleSpawnMetadata.Mode.union:
                return "<UNION>";
        }
    }

    /// <summary>
    /// Writes every setting under keys prefixed "RoomSingleSpawnPoint.". Color keeps only RGB, so
    /// alpha is lost. The preset windows reuse this method to write preset files.
    /// </summary>
    override public void OnSaveScene(SavedataProperties properties)
    {
        properties.setString("RoomSingleSpawnPoint.preset", preset);
        properties.setBool("RoomSingleSpawnPoint.forceSpawn", forceSpawn);
        properties.setBool("RoomSingleSpawnPoint.boss", boss);
        properties.setInt("RoomSingleSpawnPoint.mode", (int)mode);
        properties.setFloat("RoomSingleSpawnPoint.rotation", rotation);
        properties.setInt("RoomSingleSpawnPoint.tierModifier", tierModifier);
        properties.setFloat("RoomSingleSpawnPoint.spawnPercentual", spawnPercentual);
        properties.setVector3("RoomSingleSpawnPoint.color", new Vector3(color.r, color.g, color.b));

        string data = getGameUnitCategoriesString();
        properties.setString("RoomSingleSpawnPoint.gameUnitCategories", data);
    }
    override public void OnLoadScene(SavedataProperties properties)
    {
        // The preset name and rotation always come from the scene data. When the preset file
        // loads, every other setting is read from it instead, so points sharing a preset can still
        // face different ways. If the preset is missing, the scene's own values are used.
        preset = properties.getString("RoomSingleSpawnPoint.preset", string.Empty);
        rotation = properties.getFloat("RoomSingleSpawnPoint.rotation", 0);
        if (preset != string.Empty)
        {
            SavedataProperties localProperties = loadPreset(preset);
            if (localProperties != null)
            {
                properties = localProperties;
            }
        }

        forceSpawn = properties.getBool("RoomSingleSpawnPoint.forceSpawn", false);
        boss = properties.getBool("RoomSingleSpawnPoint.boss", false);
        mode = (GUSingleSpawnMetadata.Mode)properties.getInt("RoomSingleSpawnPoint.mode", 0);
        tierModifier = properties.getInt("RoomSingleSpawnPoint.tierModifier", 0);
        spawnPercentual = properties.getFloat("RoomSingleSpawnPoint.spawnPercentual", 0);

        // The default is the current color, so color stays unchanged when the key is absent.
        Vector3 precolor = properties.getVector3("RoomSingleSpawnPoint.color", new Vector3(color.r, color.g, color.b));
        color = new Color(precolor.x, precolor.y, precolor.z);

        string data = properties.getString("RoomSingleSpawnPoint.gameUnitCategories", null);
        // The category list is replaced only when the key exists. Otherwise the existing list is
        // kept.
        if (data != null)
        {
            gameUnitCategories = new List<string>(data.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
        refresh();
    }

    /// <summary>
    /// Editor-only view update. It sets the marker rotation, shows the boss marker and tints the
    /// sign. The sign reads "!CUSTOM!" with no preset, or "!PRESET NOT FOUND!" when no file in
    /// `presets` has that name without its extension.
    /// </summary>
    void refresh()
    {
        if(EditorGui.Self == null)
        {
            return;
        }
        rotationMarker.localRotation = Quaternion.Euler(0, rotation, 0);
        bossMarker.SetActive(boss);
        string label = preset;
        if (preset == string.Empty)
        {
            label = "!CUSTOM!";
        }
        else
        {
            bool found = false;
            foreach (string i in presets)
            {
                if (System.IO.Path.GetFileNameWithoutExtension(i) == preset)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                label = "!PRESET NOT FOUND!";
            }
        }
        Transform signTransform = transform.FindChild("0");
        signTransform.GetComponentInChildren<TextMesh>().text = label;

        material.color = color;
    }

    override public void OnEditorGUI()
    {
        // The fixed window IDs 674 and 675 keep the two windows apart in IMGUI.
        windowRect = GUI.Window(674, windowRect, window, "Spawn");
        presetWindowRect = GUI.Window(675, presetWindowRect, presetWindow, "Presets");
    }
    /// <summary>
    /// Draws the settings window. IMGUI calls it again on every GUI event, so each control reads
    /// the field and writes the result straight back. Marker-related edits call `refresh`, which
    /// also runs once per draw after the category list.
    /// </summary>
    void window(int id)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));

        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Preset");
        string typedPreset = GUILayout.TextField(preset);
        if (GUILayout.Button("X"))
        {
            // Clearing the preset also resets the color to the default red.
            typedPreset = string.Empty;
            color = Color.red;
        }
        if (typedPreset != preset)
        {
            refresh();
        }
        preset = typedPreset;
        // Overwrites or creates the file named after the preset with the current settings, adding
        // ".preset" when the name lacks it, then rescans the folder.
        if (GUILayout.Button("SAVE CHANGES TO PRESET"))
        {
            if (preset != string.Empty)
            {
                SavedataProperties properties = new SavedataProperties();
                OnSaveScene(properties);
                string path = preset;
                if (System.IO.Path.GetExtension(preset) != ".preset")
                {
                    path += ".preset";
                }
                properties.serializeToFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/single/" + path);
                refreshPresets();
            }
        }
        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal();
        // A 1×1 white texture, made once, is drawn with `GUI.color` set to the chosen color to
        // show a swatch.
        if(blankTexture == null)
        {
            blankTexture = new Texture2D(1, 1);
            blankTexture.SetPixel(0, 0, Color.white);
            blankTexture.Apply();
        }
        GUILayout.Label("Color: ");
        GUI.color = color;
        GUILayout.Box(blankTexture, GUILayout.Width(50), GUILayout.Height(25));
        GUI.DrawTexture(GUILayoutUtility.GetLastRect(), blankTexture);

        // Restores white so the controls after the swatch are not tinted.
        GUI.color = Color.white;
        if (GUILayout.Button("...", GUILayout.Width(50)))
        {
            // The picker reports the chosen color later through this callback.
            ColorPicker.Open(color, delegate(Color selected)
            {
                color = selected;
            });
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal();
        forceSpawn = GUILayout.Toggle(forceSpawn, "Force spawn");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            bool oldboss = boss;
            boss = GUILayout.Toggle(boss, "Boss Encounter");
            if (oldboss != boss)
            {
                refresh();
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        spawnPercentual = LEGUIHelper.floatField("Spawn Chance", spawnPercentual);
        GUILayout.EndHorizontal();

        float oldrotation = rotation;
        rotation = LEGUIHelper.floatField("rotation", rotation);
        if (oldrotation != rotation)
        {
            refresh();
        }

        GUILayout.BeginHorizontal();

        int oldtier = tierModifier;
        tierModifier = LEGUIHelper.intField("tierModifier", tierModifier);
        if (oldtier != tierModifier)
        {
            refresh();
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Mode: ");
        // Finds the toolbar index of the current mode among the enum values. A value not in the
        // enum ends the loop with an index equal to the count, which is then reset to 0.
        Array enums = System.Enum.GetValues(typeof(GUSingleSpawnMetadata.Mode));
        int selectedMode = 0;
        foreach (GUSingleSpawnMetadata.Mode i in enums)
        {
            if (i == mode)
            {
                break;
            }
            selectedMode++;
        }
        if (selectedMode >= enums.Length)
        {
            selectedMode = 0;
        }
        mode = (GUSingleSpawnMetadata.Mode)enums.GetValue(GUILayout.Toolbar(
            selectedMode, System.Enum.GetNames(typeof(GUSingleSpawnMetadata.Mode))));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Selection: " + getGameUnitCategoriesString(), GUILayout.ExpandWidth(true));
        if (GUILayout.Button("clear", GUILayout.Width(50)))
        {
            gameUnitCategories.Clear();
        }
        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal();
        GUILayout.Label("Search:");
        filter = GUILayout.TextField(filter, GUILayout.ExpandWidth(true));
        if (GUILayout.Button("X", GUILayout.Width(20)))
        {
            filter = string.Empty;
        }
        GUILayout.EndHorizontal();

        scrollPos = GUILayout.BeginScrollView(scrollPos);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Category: ");
        // Sorted copy of all known tags. Empty tags are skipped, and the search filter matches any
        // part of a tag, ignoring case.
        string[] arr = GameUnitCategorizer.linearTags.ToArray();
        Array.Sort(arr, delegate(string x, string y) {
            return string.Compare(x, y); });

        GUILayout.BeginVertical();
        for (int i = 0; i < arr.Length; i++)
        {
            if (arr[i].Length == 0)
            {
                continue;
            }
            if (filter != string.Empty && !arr[i].ToUpper().Contains(filter.ToUpper()))
            {
                continue;
            }
            bool oldval = gameUnitCategories.Contains(arr[i]);
            bool newval = GUILayout.Toggle(oldval, arr[i]);
            if (newval)
            {
                if (!oldval)
                {
                    gameUnitCategories.Add(arr[i]);
                    // Checking a tag that starts with "_" switches the mode to override.
                    if (arr[i].StartsWith("_"))
                    {
                        mode = GUSingleSpawnMetadata.Mode.@override;
                    }
                }
            }
            else if (oldval)
            {
                gameUnitCategories.Remove(arr[i]);
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        refresh();

        GUILayout.EndScrollView();

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Rescans the preset folder and keeps only file names, for example ".../single/goblins.preset"
    /// becomes "goblins.preset".
    /// </summary>
    private static void refreshPresets()
    {
        presets = System.IO.Directory.GetFiles(Application.streamingAssetsPath + "/editorRoomSpawnPresets/single/", "*.preset");
        for (int i = 0; i < presets.Length; i++)
        {
            presets[i] = System.IO.Path.GetFileName(presets[i]);
        }
    }
    /// <summary>
    /// Strips any extension and adds ".preset", so "goblins" and "goblins.preset" open the same
    /// file. Logs an error and returns null when nothing was read.
    /// </summary>
    public static SavedataProperties loadPreset(string preset)
    {
        SavedataProperties properties = SavedataProperties.deserializeFromFile(
            Application.streamingAssetsPath + "/editorRoomSpawnPresets/single/" +
            System.IO.Path.GetFileNameWithoutExtension(preset) + ".preset");
        if (properties == null)
        {
            Debug.LogError("RoomSingleSpawnPoint: preset '" + preset + "' not found");
        }
        return properties;
    }

    void presetWindow(int id)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
        presetScroll = GUILayout.BeginScrollView(presetScroll);
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label("New preset:");
        newPreset = GUILayout.TextField(newPreset, GUILayout.ExpandWidth(true));
        if (GUILayout.Button("create"))
        {
            if (newPreset != string.Empty)
            {
                // The preset name is set before saving, so the new file records its own name.
                preset = newPreset;
                SavedataProperties properties = new SavedataProperties();
                OnSaveScene(properties);
                string path = newPreset;
                if (System.IO.Path.GetExtension(newPreset) != ".preset")
                {
                    path += ".preset";
                }
                properties.serializeToFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/single/" + path);
                refreshPresets();
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Label("LOAD PRESET:");
        bool removed = false;
        // Each file gets a load button and a delete button. Loading runs `OnLoadScene` on the
        // file's data, then sets the preset name from the file name.
        foreach (string s in presets)
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(System.IO.Path.GetFileNameWithoutExtension(s)))
            {
                SavedataProperties properties = SavedataProperties.deserializeFromFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/single/" + s);
                OnLoadScene(properties);
                preset = System.IO.Path.GetFileNameWithoutExtension(s);
            }
            if (GUILayout.Button("X", GUILayout.Width(30)))
            {
                System.IO.File.Delete(Application.streamingAssetsPath + "/editorRoomSpawnPresets/single/" + s);
                removed = true;
            }
            GUILayout.EndHorizontal();
        }
        // After a delete, the list is rebuilt once, after the loop has finished.
        if (removed)
        {
            refreshPresets();
        }
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
    }
}
