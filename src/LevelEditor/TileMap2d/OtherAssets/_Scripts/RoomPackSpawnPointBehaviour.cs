/*
 * A spawn marker that, in play, rolls game units from a pack preset and places them in a ring
 * around itself, and in the editor shows a marker plus two windows for editing its settings and
 * managing preset files. In play, OnSceneLoaded hooks spawn to the tile map's load-complete event,
 * and spawn relies on getSpanwedObjectID to turn the pack preset and level tier into unit
 * metadata. OnSaveScene and OnLoadScene store settings under "RoomPackSpawnPoint." keys, and a
 * named preset that loads replaces every loaded setting except preset and rotation. The static
 * presets array caches file names from the streaming-assets pack preset folder and is rebuilt
 * after each save, create or delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[LogicEngineClass]
public class RoomPackSpawnPointBehaviour : RoomSpawnPointBehaviour
{
	/// <summary>
	/// Preset file name, with or without extension; empty means the settings are custom, and
	/// refresh then labels the marker "!CUSTOM!".
	/// </summary>
	[HideInInspector]	public string preset = string.Empty;
	
	[HideInInspector]	public bool forceSpawn = false;
	[HideInInspector]	public bool boss = false;
	[HideInInspector]	public float rotation = 0;
	[HideInInspector]	public float spawnRadius;
	/// <summary>
	/// Spawn chance from 0 to 100; with 100 the float roll from Random.Range(0,100) can never
	/// exceed it, so the pack always spawns.
	/// </summary>
	[HideInInspector]	public float spawnPercentual = 100;
	[HideInInspector]	public int tierModifier = 0;
	[HideInInspector]	public string packPreset;
	
	[HideInInspector]	public Color color = Color.red;

	public Transform rotationMarker;
	public GameObject bossMarker;
	/// <summary>
	/// Set in Awake only when the editor GUI exists; refresh, its only user, returns early
	/// otherwise.
	/// </summary>
	private Material material;

	public override bool isPack(){return true;}
	
	/// <summary>
	/// Spawns only outside both editors; if a level generator is present the point is destroyed at
	/// once and nothing spawns.
	/// </summary>
	void OnSceneLoaded()
	{
		if (RoomEditorBehaviour.Self == null &&
		    EditorGui.Self == null
		    )
		{
			if (LevelGeneratorBehaviour.Self != null)
			{
				DestroyImmediate(this.gameObject);
				return;
			}
			TileMap3dManager.Self.onLoadComplete += spawn;
		}
	}

	protected override void spawn()
	{
		base.spawn();
		List<GUMetadata> objects = new List<GUMetadata>();
		float spawnCost;
		// The metadata position is one unit above the point, and the tier passed in is the active
		// level's configured tier, before tierModifier is added.
		if (getSpanwedObjectID(new GUPackSpawnMetadata(transform.position + Vector3.up, rotation, spawnRadius, forceSpawn, boss, spawnPercentual, packPreset, tierModifier), BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier, objects, out spawnCost))
		{
			if (objects == null)
			{
				Debug.LogError("Null object generated!");
				return;
			}
			List<Vector2> positions = new List<Vector2>();
			// One unit vector per spawned object, spread evenly around a circle from a random
			// start angle.
			positions = UtilityMethods.getPointsOnCirle(objects.Count, 1, UnityEngine.Random.Range(0,360));
			for(int i = 0; i < objects.Count; i ++)
			{
				// Each unit gets its own distance; with spawnRadius 0 the range is minSpawnRadius
				// to minSpawnRadius+0.5, so units never stack on the centre.
				float r = UnityEngine.Random.Range(GUPackSpawnMetadata.minSpawnRadius, Mathf.Max((GUPackSpawnMetadata.minSpawnRadius+0.5f), spawnRadius));
				Vector2 vec = positions[i] * r;
				// The circle lies in the XZ plane: the vector's y becomes the world z offset, and
				// height stays at the point's y.
				Vector3 pos = new Vector3(transform.position.x + vec.x, transform.position.y, transform.position.z + vec.y);
				GameUnit obj = ObjectController.create(objects[i], pos, null);
				// rotation is a yaw in degrees, the same value refresh shows on rotationMarker.
				obj.connector.transform.Rotate(0, rotation, 0);
				
				if (boss) obj.tag("bossEncounter");
				addGameUnitToCount(obj);
			}
		}
	}
	
	void Awake()
	{
		if (EditorGui.Self == null) return;
		// Needs a child named "0" carrying a MeshRenderer; refresh also uses this child for its
		// label and scale.
		Transform child = transform.FindChild("0");
		material = (child.gameObject.GetComponent<MeshRenderer>()).material;

		refreshPresets();
	}
	
	void OnDestroy()
	{
		if (RoomEditorBehaviour.Self != null)
		{
			// Keeps the room editor's spawn point list from holding a destroyed point.
			RoomEditorBehaviour.Self.spawnPoints.Remove(this);
		}
	}

	/// <summary>
	/// Returns false only when the chance roll fails; spawnCostMod is always 1.0. Example: tier 3
	/// with tierModifier -1 looks sets up at tier 2.
	/// </summary>
	public static bool getSpanwedObjectID(GUPackSpawnMetadata spawn, int tier, List<GUMetadata> outMetadata, out float spawnCostMod)
	{
		int levelTier = tier + spawn.tierModifier;
		spawnCostMod = 1.0f;
		string packPreset = spawn.packPreset;
		
		string elementType = spawn.packPreset;
		
		// The pack preset name is used as the loot table, rolled once, and this happens before the
		// chance check.
		List<string> lootArr =  LootSystem.rollLootNames(elementType, string.Empty, 1);
		if (!spawn.forceSpawn)
		{
			float roll = UnityEngine.Random.Range(0,100);
			if (roll > spawn.spawnPercentage)
			{
				outMetadata = null;
				return false;
			}
		}
		for (int i = 0; i < lootArr.Count; i++)
		{
			// Trailing '1' characters are all trimmed and an underscore is prepended, e.g.
			// "Goblins11" becomes "_Goblins", which is then used as the set name.
			lootArr[i] = ("_" + lootArr[i].TrimEnd(new char[]{'1'}));
			GUSet set = new GUSet();
			set = GameUnitCategorizer.getSetByTier(levelTier, lootArr[i], setsExtractMode.OR);

			GUMetadata[] metaSet = set.extractAllElements();
			for (int j = 0; j < metaSet.Length; j++)
			{
				outMetadata.Add(metaSet[j]);
			}
		}

		// An empty result is logged but the method still returns true, so spawn's loop then
		// creates no units.
		if (outMetadata == null || outMetadata.Count == 0)
		{
			Debug.LogError("Generation error: No object to spawn for pack preset " + packPreset + " at rolled tier: " + levelTier);
			outMetadata = null;
		}
		
		return true;
	}

	public override void OnSaveScene(SavedataProperties properties)
	{
		properties.setString("RoomPackSpawnPoint.preset", preset);

		properties.setBool("RoomPackSpawnPoint.forceSpawn", forceSpawn);
		properties.setBool("RoomPackSpawnPoint.boss", boss);
		properties.setFloat("RoomPackSpawnPoint.rotation", rotation);
		
		properties.setInt("RoomPackSpawnPoint.tierModifier", tierModifier);
		properties.setFloat("RoomPackSpawnPoint.spawnRadius", spawnRadius);
		properties.setFloat("RoomPackSpawnPoint.spawnPercentual", spawnPercentual);

		// Only RGB is stored; alpha is lost, and OnLoadScene rebuilds the colour with full alpha.
		properties.setVector3("RoomPackSpawnPoint.color", new Vector3(color.r, color.g, color.b));

		properties.setString("RoomPackSpawnPoint.packPreset", packPreset);
	}

	public override void OnLoadScene(SavedataProperties properties)
	{
		// preset and rotation are read before any preset file swaps in, so each placed instance
		// keeps its own rotation.
		preset = properties.getString("RoomPackSpawnPoint.preset", string.Empty);
		rotation = properties.getFloat("RoomPackSpawnPoint.rotation", 0);
		if (preset != string.Empty)
		{
			SavedataProperties propTmp = loadPreset(preset);
			// From here every read comes from the preset file when it loads, otherwise from the
			// scene data.
			if (propTmp != null) properties = propTmp;
		}

		forceSpawn = properties.getBool("RoomPackSpawnPoint.forceSpawn", false);
		boss = properties.getBool("RoomPackSpawnPoint.boss", false);

		tierModifier = properties.getInt("RoomPackSpawnPoint.tierModifier", 0);
		spawnRadius = properties.getFloat("RoomPackSpawnPoint.spawnRadius", 0);
		// A missing key gives 0 here, not the field's default of 100, so such a point never spawns
		// unless forceSpawn is set.
		spawnPercentual = properties.getFloat("RoomPackSpawnPoint.spawnPercentual", 0);

		Vector3 savedColor = properties.getVector3("RoomPackSpawnPoint.color", new Vector3(color.r, color.g, color.b));
		color = new Color(savedColor.x, savedColor.y, savedColor.z);

		// Missing colour or packPreset keys keep the current values.
		packPreset = properties.getString("RoomPackSpawnPoint.packPreset", packPreset);
		refresh();
	}

	private void refresh()
	{
		if (EditorGui.Self == null) return;

		// Editor-only visuals: marker yaw, boss marker, label and footprint.
		rotationMarker.localRotation = Quaternion.Euler(0,rotation,0);

		bossMarker.SetActive(boss);

		string text = preset;
		if (preset == string.Empty) text = "!CUSTOM!";
		else
		{
			bool found = false;
			for (int i = 0; i < presets.Length; i++)
			{
				// Cached names include ".preset", so both sides are compared without extension.
				if (Path.GetFileNameWithoutExtension(presets[i]) == preset)
				{
					found = true;
					break;
				}
			}
			if (!found) text = "!PRESET NOT FOUND!";
		}
		Transform child = transform.FindChild("0");
		child.GetComponentInChildren<TextMesh>().text = text;
		material.color = color;

		// The child mesh is scaled to the diameter; spawnRadius 3 gives a 6 x 6 footprint, and
		// radii below minSpawnRadius are drawn at the minimum.
		float r = Mathf.Max(GUPackSpawnMetadata.minSpawnRadius, spawnRadius);
		child.localScale = new Vector3(r*2,1,r*2);
	}

	Rect windowRect = new Rect(100, 100, 400, 600);
	Rect presetWindowRect = new Rect(550, 100, 400, 600);
	Vector2 scrollPos = Vector2.zero;
	Vector2 presetScroll = Vector2.zero;
	string filter = string.Empty;
	string newPreset = string.Empty;

	public override void OnEditorGUI()
	{
		// Fixed window ids 674 and 675 keep each window's identity across GUI calls.
		windowRect = GUI.Window(674, windowRect, window, "Spawn");
		presetWindowRect = GUI.Window(675, presetWindowRect, presetWindow, "Presets");
	}

	Texture2D blankTexture;

	private void window(int id)
	{
		GUI.DragWindow(new Rect(0, 0, 10000, 20));
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Preset");
		string typedPreset = GUILayout.TextField(preset);
		if (GUILayout.Button("X"))
		{
			typedPreset = string.Empty;
			color = Color.red;
		}
		if (typedPreset != preset) refresh();
		preset = typedPreset;
		// Writes the current settings to the typed preset name, adding ".preset" when the
		// extension is missing, and overwrites any file already there.
		if (GUILayout.Button("SAVE CHANGES TO PRESET"))
		{
			if (preset != string.Empty)
			{
				SavedataProperties propTmp = new SavedataProperties();
				OnSaveScene(propTmp);

				string f = preset;
				if (Path.GetExtension(preset) != ".preset")
				{
					f += ".preset";
				}

				propTmp.serializeToFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/packs/" + f);
				refreshPresets();
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();

		
		// A 1x1 white texture is made once and tinted through GUI.color to draw the swatch;
		// GUI.color is reset afterwards so later controls are not tinted.
		if (blankTexture == null)
		{
			blankTexture = new Texture2D(1, 1);
			blankTexture.SetPixel(0, 0, Color.white);
			blankTexture.Apply();
		}
		
		GUILayout.Label("Color: ");
		GUI.color = color;
		GUILayout.Box(blankTexture, GUILayout.Width(50), GUILayout.Height(25));
		GUI.DrawTexture(GUILayoutUtility.GetLastRect(), blankTexture);
		
		GUI.color = Color.white;

		if (GUILayout.Button("...", GUILayout.Width(50)))
		{
			// The picker sets color through the callback; refresh at the end of this window
			// applies it to the material.
			ColorPicker.Open(color, ((selected) => color = selected));
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		forceSpawn = GUILayout.Toggle(forceSpawn, "Force spawn");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		bool oldBoss = boss;
		boss = GUILayout.Toggle(boss, "Boss Encounter");
		if (oldBoss != boss) refresh();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		spawnPercentual = LEGUIHelper.floatField("Spawn Chance", spawnPercentual);
		GUILayout.EndHorizontal();
		float oldRotation = rotation;
		rotation = LEGUIHelper.floatField("rotation", rotation);
		if (oldRotation != rotation) refresh();
		GUILayout.BeginHorizontal();
		float oldTier = tierModifier;
		tierModifier = LEGUIHelper.intField("tierModifier", tierModifier);
		if (oldTier != tierModifier) refresh();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		float oldSpawnRadius = spawnRadius;
		spawnRadius = LEGUIHelper.floatField("spawnRadius", spawnRadius);
		if (oldSpawnRadius != spawnRadius) refresh();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Selection: " + packPreset, GUILayout.ExpandWidth(true));
		if (GUILayout.Button("clear", GUILayout.Width(50))) packPreset = null;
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
		GUILayout.Label("PackPresets: ");
		string[] presetList = GameUnitCategorizer.linearPackPresets.ToArray();
		// The list is copied and sorted on every GUI call; empty names are skipped and the filter
		// match ignores case.
		Array.Sort(presetList, (x,y) => String.Compare(x, y));
		GUILayout.BeginVertical();
		for(int i = 0; i < presetList.Length; i ++)
		{
			if (presetList[i].Length == 0) continue;
			if (filter != string.Empty && !presetList[i].ToUpper().Contains(filter.ToUpper())) continue;
			// Toggles act as a radio group: ticking an unselected entry selects it, and unticking
			// the selected one clears packPreset.
			bool isPackPreset_selected = presetList[i] == packPreset;
			if(GUILayout.Toggle(isPackPreset_selected, presetList[i]))
			{
				if(!isPackPreset_selected) packPreset = presetList[i];
			}
			else
			{
				if (isPackPreset_selected)
				{
					packPreset = null;
				}
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();

		refresh();
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
	}

	/// <summary>
	/// File names with extension, shared by all instances; it stays null until refreshPresets runs,
	/// which Awake does only in the editor.
	/// </summary>
	static string[] presets = null;

	static void refreshPresets()
	{
		presets = Directory.GetFiles(Application.streamingAssetsPath + "/editorRoomSpawnPresets/packs/", "*.preset");
		
		for (int i = 0; i < presets.Length; i++)
		{
			// Keeps only the file name so it can be appended to the folder path again when loading
			// or deleting.
			presets[i] = Path.GetFileName(presets[i]);
		}
	}

	public static SavedataProperties loadPreset(string preset)
	{
		// The name is reduced to its base and given ".preset", so "Orcs" and "Orcs.preset" load
		// the same file; null is returned and logged when it is missing.
		SavedataProperties propTmp = SavedataProperties.deserializeFromFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/packs/" + Path.GetFileNameWithoutExtension(preset) + ".preset");
		if (propTmp == null)
			Debug.LogError("RoomPackSpawnPoint: preset '" + preset + "' not found");
		return propTmp;
	}

	private void presetWindow(int id)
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
				// preset is set first so the new file records its own name under the preset key.
				preset = newPreset;
				SavedataProperties tmpProp = new SavedataProperties();
				OnSaveScene(tmpProp);

				string f = newPreset;
				if (Path.GetExtension(newPreset) != ".preset")
				{
					f += ".preset";
				}

				tmpProp.serializeToFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/packs/" + f);
				refreshPresets();
			}
		}
		GUILayout.EndHorizontal();


		GUILayout.Label("LOAD PRESET:");
		bool changed = false;
		for (int j = 0; j < presets.Length; j++)
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button(Path.GetFileNameWithoutExtension(presets[j])))
			{
				SavedataProperties propTmp = SavedataProperties.deserializeFromFile(Application.streamingAssetsPath + "/editorRoomSpawnPresets/packs/" + presets[j]);
				OnLoadScene(propTmp);
				// Set after OnLoadScene so the marker points to the file that was clicked even if
				// its stored preset key differs.
				preset = Path.GetFileNameWithoutExtension(presets[j]);
			}
			if (GUILayout.Button("X", GUILayout.Width(30)))
			{
				File.Delete(Application.streamingAssetsPath + "/editorRoomSpawnPresets/packs/" + presets[j]);
				// The array is rebuilt only after the loop so it is not replaced while the loop is
				// still iterating it.
				changed = true;
			}
			GUILayout.EndHorizontal();
		}
		if (changed) refreshPresets();

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
	}
}
