/*
 * A static registry of game unit blueprints keyed by ID, filled by addGameUnit and used to create
 * units. Creating a unit clones a blueprint, registers the unit with the MessageDispatcher, tags
 * it with its own ID, and runs the Lua hook onSpawn_<id> if one is defined. freeGameUnit undoes
 * the registration and destroys the connector. init must run before any other member, since it
 * creates both collections.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUnitFactory  {

	/// <summary>
	/// A lazy instance accessor, though every member shown is static.
	/// </summary>
	public static GameUnitFactory Self {
		get { 
			if(_self == null) _self = new GameUnitFactory();
			return _self;
		}
	}

	protected static GameUnitFactory _self;
	protected static Dictionary<string, GameUnit> gameUnitBlueprints;
    protected static HashSet<string> gameUnitPrefabs;

    public static void init() {		
		gameUnitBlueprints = new Dictionary<string, GameUnit>();
        gameUnitPrefabs = new HashSet<string>();
    }

    public static void addGameUnit(string id, string prefabName, string rpgType) {
        string prefabRawName = System.IO.Path.GetFileName(prefabName);
        string prefabDir = System.IO.Path.GetDirectoryName(prefabName);
        // A protected variant is preferred when one exists. "Units/Orc" becomes "Units/<protected
        // dir>/Orc", and if that path loads from Resources it replaces the original name.
        string protectedPath = prefabDir + "/" + GameOptions.Self.protectedPrefabDirectory + "/" + prefabRawName;
        if (Resources.Load(protectedPath) != null)
            prefabName = protectedPath;
        GameUnit gu = new GameUnit(id, prefabName, rpgType);        
		// Re-adding an ID overwrites its blueprint.
		gameUnitBlueprints[id] =  gu;
        // Prefab names are kept uppercase so isGameUnitPrefab matches regardless of case.
        if(!gameUnitPrefabs.Contains(gu.prefabName.ToUpper()))
            gameUnitPrefabs.Add(gu.prefabName.ToUpper());
    }

    public static RPGUnit getRPGUnit(string id) {
		// Builds a fresh RPGUnit from the blueprint's rpgUnitName on each call; an unknown ID is
		// logged and gives null.
		if(!gameUnitBlueprints.ContainsKey(id)) { EvilLogger.log("GameUnitFactory, getRPGUnit: "+id+" gameUnit not found", LogMode.error); return null;}
        GameUnit gu = gameUnitBlueprints[id];
        RPGUnit rpgU = new RPGUnit();
        rpgU.init(gu.rpgUnitName);
		return rpgU;
		
	}

    public static GameUnit getEmptyGameUnit(string id) {
        if (!gameUnitBlueprints.ContainsKey(id)) { EvilLogger.log("GameUnitFactory, getEmptyGameUnit: " + id + " gameUnit not found", LogMode.error); return null; }
        GameUnit gu = gameUnitBlueprints[id];
        // Clones without a scene object but still runs the spawn hook with the blueprint ID.
        GameUnit unit = gu.cloneEmpty();
        LuaManager.executeFunctionIfExists("onSpawn_" + id, unit);
        return unit;
    }

    public static GameUnit _instantiateGameUnit(GameObject prefab, string id, Vector3 pos, Quaternion rot) {
        if (!gameUnitBlueprints.ContainsKey(id)) { EvilLogger.log("GameUnitFactory, createGameUnit: " + id + " gameUnit not found", LogMode.error); return null; }
        GameUnit gu = gameUnitBlueprints[id];
        // When a prefab object is passed, the blueprint is filled into it and pos and rot are
        // ignored. When it is null, the unit's gameObject is moved to pos and rot.
        GameUnit unit = gu.cloneAndFill(prefab);
        if (prefab == null) { unit.gameObject.transform.position = pos; unit.gameObject.transform.rotation = rot; }
        MessageDispatcher.registerReceiver(unit);
        unit.tag(unit.gameUnitID);
        // Lua receives the unit as light userdata.
        LuaManager.executeFunctionIfExists("onSpawn_" + unit.gameUnitID, unit);
        return unit;
    }

    public static GameUnit instantiateGameUnit(string id, Vector3 pos, Quaternion rot) {
        return _instantiateGameUnit(null, id, pos, rot);
    }

    public static void freeGameUnit(GameUnit gu, bool unmanagedResource = false, bool immediate = false) {
        MessageDispatcher.unregisterReceiver(gu);
        // The object returns through ResourceManager only for managed units that still have a
        // connector. Whenever the object exists, the connector component is then destroyed, either
        // immediately or at the end of the frame.
        if (!unmanagedResource && gu.gameObject != null && gu.connector != null) ResourceManager.freeGameObject(gu.gameObject, true);
        if (gu.gameObject != null) {
            GameUnitConnector con = gu.gameObject.GetComponent<GameUnitConnector>();
            if (immediate) GameObject.DestroyImmediate(con);
            else GameObject.Destroy(con);
        }
    } 

	public static string[] getBlueprintsList() {
		// Returns a copy of the IDs, so later registrations do not change it.
		string[] keys = new string[ gameUnitBlueprints.Count ];
		gameUnitBlueprints.Keys.CopyTo(keys,0);
		return keys;
	}

	public static string getBlueprintPrefabName(string key) {
		// Unknown keys give an empty string rather than null.
		if(!gameUnitBlueprints.ContainsKey(key)) return string.Empty;
		return gameUnitBlueprints[key].prefabName;
	}

	public static GameUnit getBlueprint(string key) {
		if(!gameUnitBlueprints.ContainsKey(key)) return null;
		return gameUnitBlueprints[key];
	}

    public static bool isGameUnitPrefab(string name) {        
        return gameUnitPrefabs.Contains(name.ToUpper());
    }


}
