using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of level groups. initLevels fills it by running the Lua function "setupLevels", which
/// registers groups through registerLevelGroup, and then builds the lookup tables.
/// </summary>
public class TORLETRALevels
{
	/** Dikt, který uchovává definice levelových skupin podle jejich názvu. */
	public static Dictionary<string, LevelGroup> levelGroupDefinitions = null;
	/** Dikt, který uchovává všechny registrované levely podle jejich skupin. */
	public static Dictionary<string, List<LevelConfData>> levelGroups = null;

	/** Dikt, který uchovává skupiny levelů podle jejich kategorií.\n
	 * Klíčem tohoto diktu je název kategorie levelu (např. "Challenge"), hodnotou je pak seznam skupin dané kategorie.*/
	public static Dictionary<string, List<string>> levelGroupsByType = null;



	/**
	 * @var public class LevelGroup
	 * @brief Třída představující levelovou skupinu.
	 */
	public class LevelGroup
	{
		public string type;
		public string group;
		public int numberOfLevels;
		public string[] unlockLevelsRequirement;
		public string[] unlockBoolsRequirement;
		/// <summary>
		/// A value of -1 makes the getter return the current tier from the profile savegame instead
		/// of a fixed one.
		/// </summary>
		private int _tier;
		public int tier {
			get {
				if (_tier != -1) {
					return _tier;
				}
				return TorletraProfileSavegame.getCurrentTierFromLevel ();
			}
			set {
				_tier = value;
			}
		}
	}

	/**
	 * @var public static List<LevelGroup> groupsToInit
	 * @brief Pomocné pole, které udržuje registrované skupiny pro inicializaci levelů.
	 */
	public static List<LevelGroup> groupsToInit = null;

	/**
	 * @fn public static void registerLevelGroup (string type, string group, int numberOfLevels, string _unlockLevelsRequirement, string _unlockBoolsRequirement, int _tier)
	 * @brief Funkce pro registraci levelové skupiny.
	 */
	public static void registerLevelGroup (string type, string group, int numberOfLevels, string _unlockLevelsRequirement, string _unlockBoolsRequirement, int _tier)
	{
		// Created on the first registration. initLevels clears it before running setupLevels, so
		// only groups registered during that call get built.
		if (groupsToInit == null)
			groupsToInit = new List<LevelGroup> ();
		// RemoveEmptyEntries turns an empty string into an empty array and "a,,b" into two
		// entries.
		groupsToInit.Add (new LevelGroup () {
			type = type,
			group = group, 
			numberOfLevels = numberOfLevels,
			unlockLevelsRequirement = _unlockLevelsRequirement.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries),
			unlockBoolsRequirement = _unlockBoolsRequirement.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries),
			tier = _tier});
	}
	
	/**
	 * @fn public static LevelConfData getLevelConfiguration (string group, int level) 
	 * @brief Funkce vracející objekt s konfigurací levelu.
	 */
	public static LevelConfData getLevelConfiguration (string group, int level)
	{
		// Levels are indexed from 0. An unknown group throws KeyNotFoundException, and an index
		// past numberOfLevels throws ArgumentOutOfRangeException.
		return levelGroups [group] [level];
	}



	/// <summary>
	/// Group names must be unique, because Dictionary.Add throws on a duplicate.
	/// </summary>
	private static void createLevelGroups ()
	{
		levelGroupDefinitions = new Dictionary<string, LevelGroup> ();
		foreach (LevelGroup lgroup in groupsToInit) {
			levelGroupDefinitions.Add (lgroup.group, lgroup);	
			// Defaultně, také registrujeme kategorie levelů.
			if (levelGroups == null)
				levelGroups = new Dictionary<string, List<LevelConfData>> ();
			if (levelGroupsByType == null)
				levelGroupsByType = new Dictionary<string, List<string>> ();
			if (!levelGroups.ContainsKey (lgroup.group))
				levelGroups [lgroup.group] = new List<LevelConfData> ();
			if (!levelGroupsByType.ContainsKey (lgroup.type))
				levelGroupsByType [lgroup.type] = new List<string> ();
			levelGroupsByType [lgroup.type].Add (lgroup.group);
			for (int i = 0; i < lgroup.numberOfLevels; ++i) {
				// The tier is read here, so a -1 tier is resolved once, at init time, not when the
				// level is played.
				LevelConfData lcd = new LevelConfData(lgroup.type, lgroup.group, lgroup.tier);
				levelGroups [lgroup.group].Add (lcd);
				// Calls a per-level Lua hook such as "setupLevelGroup_0_<group>". It runs after
				// the level's data is added, so the hook can reach it through
				// getLevelConfiguration(group, i).
				LuaManager.executeFunctionIfExists ("setupLevelGroup_" + i + "_" + lgroup.group, lgroup.group, i);
			}
		}
	}

	/** Levely se inicializují voláním uživatelské funkce "setupLevels".\n
	 * V této funkci se provádí registrace levelů a jejich skupin.*/
	public static void initLevels ()
	{
		// levelGroups a levelGroupsByType se promažou, aby se při opakované inicializaci nezdvojovaly jejich vstupy.
		if (levelGroups != null)
			levelGroups.Clear ();
		if (levelGroupsByType != null)
			levelGroupsByType.Clear ();
		// Clearing here keeps groups from an earlier initialisation from being built twice.
		if (groupsToInit != null)
			groupsToInit.Clear ();
		/** Předefinovat pro svoji hru. */
		LuaManager.executeFunctionIfExists ("setupLevels");
		createLevelGroups ();

		// speciální skupina
		levelGroups ["CH_DAY"] = new List<LevelConfData> ();
		LevelConfData data = new LevelConfData ();
		data.scene = "TestGenerator";
		data.signatureTagset = "universal";
		levelGroups ["CH_DAY"].Add (data);
		// Requires a group of type "Challenge" to be registered, otherwise the lookup throws.
		// CH_DAY has no entry in levelGroupDefinitions.
		levelGroupsByType ["Challenge"].Add ("CH_DAY");
	}
}
