/*
 * Builds stat-sheet layouts: a StatSheet holds titled groups keyed by ID, and each group keeps an
 * ordered list of StatMapper entries giving a stat's ID, label and display format.
 * StatSheetManager keeps one shared registry of sheets per type. addStatSheet creates an empty
 * sheet, passes it to a Lua function named after the type, and stores it so getStatSheet can
 * return it. The static overloads take the sheet first and forward to the instance methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatSheetGroup {
	public string title;
	public string description;
	
	public List<StatMapper> mappers;
	
	public StatSheetGroup(string _title, string _description) {
		this.mappers = new List<StatMapper>();
		this.title = _title;
		this.description = _description;
	}
}

public class StatSheet {
	public string title;
	public string description;
	
	// pair groupId:list of stats
	public Dictionary<string, StatSheetGroup> groups;
	
	public StatSheet() {
		this.groups = new Dictionary<string, StatSheetGroup>();
	}
	
	
	// for lua 
	public static void setInfo(StatSheet s, string _title, string _description) {
		s.setInfo(_title, _description);
	}
	
	public void setInfo(string _title, string _description) {
		this.title = _title;
		this.description = _description;
	}
	
	
	public static void setGroup(StatSheet s, string groupID, string groupTitle, string groupDescription) {
		s.setGroup(groupID, groupTitle, groupDescription);
	}
	
	/// <summary>
	/// A repeated group ID is ignored, so the first title and description stay and the group's
	/// stats are kept.
	/// </summary>
	public void setGroup(string groupID, string groupTitle, string groupDescription) {
		
		if (this.groups.ContainsKey(groupID)) {
			return;
		}
		
		this.groups[groupID] = new StatSheetGroup(groupTitle, groupDescription);
	}
	
	
	public static void setStat(StatSheet s, string groupID, string statID, string statLabel, string statDisplayType) {
		s.setStat(groupID, statID, statLabel, statDisplayType);
	}
	
	/// <summary>
	/// Stats for an unknown group are dropped silently, so setGroup must run first; a repeated stat
	/// ID is appended again rather than replaced.
	/// </summary>
	public void setStat(string groupID, string statID, string statLabel, string statDisplayType) {
		if (!this.groups.ContainsKey(groupID)) {
			return;
		}
		
		StatSheetGroup group = this.groups[groupID];
		
		StatMapper sm = new StatMapper();
		sm.ID = statID;
		sm.label = statLabel;
		sm.format = statDisplayType;
		
		group.mappers.Add(sm);
	}
}

public class StatSheetManager {
	
	protected static StatSheetManager _self;
	
	public static StatSheetManager Self {
		get {
			if (StatSheetManager._self == null) {
				StatSheetManager._self = new StatSheetManager();
			}
			return StatSheetManager._self;
		}
	}
	
	// pair statSheet type and statsheet
	protected Dictionary<string, StatSheet> sheets;
	
	public StatSheetManager() {
		this.sheets = new Dictionary<string, StatSheet>();
	}
	
	/// <summary>
	/// For type "hero" the function called is createStatSheet_hero; a type already registered is
	/// left as it is and no function is called.
	/// </summary>
	public static void addStatSheet(string statSheetType) {
		if (StatSheetManager.Self.sheets.ContainsKey(statSheetType)) {
			return;
		}
		
		StatSheet s = new StatSheet();
		LuaManager.executeFunctionIfExists("createStatSheet_"+statSheetType, new object[] { s });
		
		StatSheetManager.Self.sheets[statSheetType] = s;
	}
	
	/// <summary>
	/// An unregistered name throws KeyNotFoundException from the dictionary lookup.
	/// </summary>
	public StatSheet getStatSheet(string name) {
		return this.sheets[name];
	}
}
