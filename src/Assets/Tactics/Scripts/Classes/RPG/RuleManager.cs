/*
 * Lazily created singleton for the rule layer: loadRules runs the Lua RPG startup scripts, and
 * debugGameUnit prints each of a unit's base stats next to its computed value. StatMapper is a
 * plain holder pairing a stat ID with a label and format.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions.Must;

public class RuleManager {
   
    protected static RuleManager _self;


    public RuleManager() {

    }

    public static RuleManager Self {
        get {
            if (_self == null) {
                _self = new RuleManager();
            }
            return _self;
        }
    }

	public static void init() {
	}

	public static void debugGameUnit(GameUnit un) {
		Console.title ("Stats for GameUnit: " + un.gameUnitID);
		StatsContainer perms = un.rpgUnit.objectStats;
		StatsContainer temps = un.rpgUnit.computedStats;
		foreach(KeyValuePair<string, StatGroup> sgs in perms.statGroups) {
			foreach(KeyValuePair<string, Stat> ss in sgs.Value.stats) {
				// Enumerates objectStats and indexes computedStats with the same group and stat
				// keys, so both sheets must contain the same entries.
				Console.info("--" + sgs.Key + "." + ss.Key + " = " + ss.Value.asFloat + " -- " + temps[sgs.Key][ss.Key].asFloat);
			}
		}
	}

	public static void loadRules() {
        LuaManager.executeRPGStartupScripts();
        
    }
}

public class StatMapper {
    public string ID;
    public string label;
    public string format;

    public StatMapper() { }
}
