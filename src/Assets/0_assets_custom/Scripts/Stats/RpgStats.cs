/*
 * Holds a unit's values as a two-level map from container to groups to stats, where each stat
 * keeps a float, a string, a type, bounds and pooling info. Groups and stats keep XmlIgnore
 * back-references to their container and group. The OnXmlDeserialization hooks and clone rebuild
 * these references, and every value setter uses them to raise the container's onStatChange event.
 * Lookups through getGroup, getStat or the indexers create missing groups and zero-valued stats
 * instead of failing, so reading also grows the map. Static overloads take the container first and
 * cast double arguments to float.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[System.Serializable()]

public class Stat {

	public string id;
	public string idGroup;

	[XmlIgnore]
	public StatGroup group;
	
	[XmlElement("valueF")]
	public float _valueF;
	
	[XmlElement("valueS")]
	public string _valueS;
	
	public StatType type;

	public bool overwriteDefault;

	public bool isPooled;
	public string pooledCapStat;
	
	/// <summary>
	/// Parameterless constructor used by XmlSerializer and clone; the other constructors leave
	/// overwriteDefault false.
	/// </summary>
	public Stat() {
		overwriteDefault = true;
	}
	
	public Stat(string _id, float _value) {
		this.id = _id;
		this.asFloat = _value;
		this.type = StatType.normal;
	}

	public Stat(string _id, string _value) {
		this.id = _id;
		this.asString = _value;
		this.type = StatType.normal;
	}

	public Stat(string _id, float _value, StatType _type) {
		this.id = _id;
		this.asFloat = _value;
		this.type = _type;
	}

	/// <summary>
	/// group is assigned before the value setters run, so their change events go to _group's
	/// container; during StatsContainer.clone that is a new container with no subscribers yet.
	/// </summary>
	public Stat clone(StatGroup _group) {
		Stat s = new Stat();
		s.type = this.type;
		s.overwriteDefault = this.overwriteDefault;
		s.min = this.min;
		s.max = this.max;
		s.isPooled = this.isPooled;
		s.pooledCapStat = this.pooledCapStat;
		s.id = this.id;
		s.idGroup = _group.idGroup;

		s.group = _group;
		s.type = this.type;

		s.asString = this.asString;
		s.asFloat = this.asFloat;
		return s;
	}

	/// <summary>
	/// Bounds default to unbounded here, while StatGroup.setStat passes float.MinValue and
	/// float.MaxValue when none are given; nothing in these classes clamps values to them.
	/// </summary>
	public float min = float.NegativeInfinity;
	public float max = float.PositiveInfinity;

	/// <summary>
	/// Each value setter writes the raw field and then notifies the container only when the stat is
	/// attached to a group that has one, so detached stats change without events.
	/// </summary>
	[XmlIgnore]
	public float asFloat {
		get {
			return _valueF;
		} set {
			this._valueF = value;
			if (group != null && group.container != null) {
				group.container.sendChangeEvent(this);
			}
		}
	}

	[XmlIgnore]
	public int asInt {
		// Rounds to the nearest integer, with halves going to the even neighbour, so 2.5 reads as
		// 2 and 3.5 reads as 4.
		get {
			return Mathf.RoundToInt(_valueF);
		} set {
			this._valueF = value;
			if (group != null && group.container != null) {
				group.container.sendChangeEvent(this);
			}
		}
	}

	[XmlIgnore]
	public bool asBool {
		// Any value above zero reads as true, so 0.5 is true and -1 is false; setting stores 1 or
		// 0.
		get {
			return !(_valueF <= 0);
		} set {
			this._valueF = value? 1 : 0;
			if (group != null && group.container != null) {
				group.container.sendChangeEvent(this);
			}
		}
	}

	[XmlIgnore]
	public string asString {
		get {
			return _valueS;
		} set {
			_valueS = value;
			if (group != null && group.container != null) {
				group.container.sendChangeEvent(this);
			}
		}
	}

	/// <summary>
	/// Compares the incoming value (its string, or its float as text when the string is null) with
	/// this stat's current string and float text. On a match, overwriteDefault becomes false;
	/// otherwise it takes the incoming flag. For example, this at 5 and incoming 5 with no strings
	/// gives "5" == "5", so the flag clears. The values and type are then copied, which raises two
	/// change events when the stat is attached.
	/// </summary>
	public void readFrom(Stat stat) {

		string previousValue = string.Empty;
		if (stat.asString != null) {
			previousValue = stat.asString;
		} else {
			previousValue = stat.asFloat.ToString();
		}

		if (asString == previousValue || asFloat.ToString() == previousValue) {
			this.overwriteDefault = false;
		} else {
			this.overwriteDefault = stat.overwriteDefault;
		}

		this.asFloat = stat.asFloat;
		this.asString = stat.asString;
		this.type = stat.type;
	}
}

public class StatGroup {

	public string idGroup;
	public XmlSerializableDictionary<string, Stat> stats;

	[XmlIgnore]
	public StatsContainer container;

	public StatGroup() {
		this.stats = new XmlSerializableDictionary<string, Stat>();
	}

	public StatGroup(string _idGroup) {
		this.idGroup = _idGroup;
		this.stats = new XmlSerializableDictionary<string, Stat>();
	}

	/// <summary>
	/// Each stat is cloned into the new group, which points at _container; the caller must still
	/// store the result in that container's statGroups.
	/// </summary>
	public StatGroup clone(StatsContainer _container) {
		StatGroup sg = new StatGroup(this.idGroup);
		sg.container = _container;
		foreach(var kvp in this.stats) {
			sg.stats.Add(kvp.Key, kvp.Value.clone(sg));
		}
		return sg;
	}

	/// <summary>
	/// Restores each stat's group back-reference, which is not serialized; until it runs, setters
	/// on loaded stats raise no events.
	/// </summary>
	public void OnXmlDeserialization(System.Object sender) {
		foreach(var idStat in this.stats.Keys) {
			this.stats[idStat].group = this;
		}
	}

	/// <summary>
	/// Overwrites any existing stat with that ID with a fresh zero-valued one attached to this
	/// group.
	/// </summary>
	public Stat createStat(string idStat) {
		Stat s = new Stat(idStat, 0);
		s.idGroup = this.idGroup;
		s.group = this;
		this.stats[idStat] = s;
		return s;
	}

	public void destroyStat(string id) {
		if (stats.ContainsKey(id)) {
			this.stats.Remove(id);
		}
	}

	/// <summary>
	/// Bounds and the pool cap apply only when the stat is new; for an existing stat only the value
	/// changes. For example, setStat("hp", 10, 0, 100) followed by setStat("hp", 20, 5, 50) leaves
	/// min 0, max 100 and value 20. A non-null pooledCapStat also marks the stat pooled.
	/// </summary>
	public void setStat(string id, float value, float min = float.MinValue, float max = float.MaxValue, string pooledCapStat = null) {
		if (!stats.ContainsKey(id)) {
			createStat(id);
			stats[id].min = min;
			stats[id].max = max;
			stats[id].idGroup = idGroup;
			if (pooledCapStat != null) {
				stats[id].isPooled = true;
				stats[id].pooledCapStat = pooledCapStat;
			}
		}
		stats[id].asFloat = value;
	}

	public void setStat(string id, string value) {
		if (!stats.ContainsKey(id)) {
			createStat(id);
		}
		stats[id].asString = value;
	}

	/// <summary>
	/// The value is set before the type, so change listeners see the new value together with the
	/// previous type.
	/// </summary>
	public void setStat(string id, float value, StatType type) {
		if (!stats.ContainsKey(id)) {
			createStat(id);
		}
		stats[id].asFloat = value;
		stats[id].type = type;
	}

	/// <summary>
	/// Reading a missing ID stores and returns a new zero stat with overwriteDefault true, so
	/// lookups add entries that later enumeration and XML output include.
	/// </summary>
	public Stat getStat(string id) {
		if (stats.ContainsKey(id)) {
			return stats[id];
		}
		Stat s = new Stat(id, 0);
		s.overwriteDefault = true;
		s.idGroup = idGroup;
		s.group = this;
		this.stats[id] = s;
		return s;
	}

	public bool exists(string id) {
		return stats.ContainsKey(id);
	}

	public Stat this[string key] {
		get { return this.getStat(key); }
	}
}

public class StatsContainer : Custom.Xml.Serialization.IXmlDeserializationCallback {

	public delegate void OnStatChange(Stat stat);

	public event OnStatChange onStatChange;

	public XmlSerializableDictionary<string, StatGroup> statGroups;

	public StatsContainer() {
		this.statGroups = new XmlSerializableDictionary<string, StatGroup>();
	}

	/// <summary>
	/// Deep-copies groups and stats into a new container whose groups point back at it;
	/// onStatChange subscribers are not carried over.
	/// </summary>
	public StatsContainer clone() {
		StatsContainer stc = new StatsContainer();
		foreach(var kvp in this.statGroups) {
			stc.statGroups.Add(kvp.Key, kvp.Value.clone(stc));
		}
		return stc;
	}

	public void sendChangeEvent(Stat stat) {
		if (onStatChange != null) {
			onStatChange(stat);
		}
	}

	/// <summary>
	/// Reattaches each group to this container after loading, since container is not serialized.
	/// </summary>
	public void OnXmlDeserialization(System.Object sender) {
		foreach(var idGroup in this.statGroups.Keys) {
			this.statGroups[idGroup].container = this;
		}
	}

	public void createGroup(string id) {
		if (!statGroups.ContainsKey(id)) {
			StatGroup g = new StatGroup(id);
			g.container = this;
			this.statGroups[id] = g;
		}
	}

	public StatGroup getGroup(string id) {
		if (!statGroups.ContainsKey(id)) {
			createGroup(id);
		}
		return this.statGroups[id];
	}

	//Lua
	public static void setStat_Reb(StatsContainer container, string groupID, string statID, float value) {
		container.setStat_Reb(groupID, statID, value);
	}
	/// <summary>
	/// The rebase, add, multiply and replace setters differ only in the StatType stored with the
	/// value; the group and stat are created when missing.
	/// </summary>
	public void setStat_Reb(string groupID, string statID, float value) {
		this.setStat(groupID, statID, value, StatType.rebase);
	}
	
	public static void setStat_Add(StatsContainer container, string groupID, string statID, float value) {
		container.setStat_Add(groupID, statID, value);
	}
	public static void setStat_Add(StatsContainer container, string groupID, string statID, double value) {
		container.setStat_Add(groupID, statID, (float)value);
	}
	public void setStat_Add(string groupID, string statID, float value) {
		this.setStat(groupID, statID, value, StatType.add);
	}
	
	public static void setStat_Mul(StatsContainer container, string groupID, string statID, float value) {
		container.setStat_Mul(groupID, statID, value);
	}
	public void setStat_Mul(string groupID, string statID, float value) {
		this.setStat(groupID, statID, value, StatType.multiply);
	}

	public static void setStat_Rep(StatsContainer container, string groupID, string statID, float value) {
		container.setStat_Rep(groupID, statID, value);
	}
	public void setStat_Rep(string groupID, string statID, float value) {
		this.setStat(groupID, statID, value, StatType.replace);
	}
	
	
	
	public void setStat(string groupID, string statID, float value, StatType type) {
		
		if (!this.statGroups.ContainsKey(groupID)) {
			this.createGroup(groupID);
		}
		
		this.statGroups[groupID].setStat(statID, value, type);
	}
	
	
	public static void setStatVal(StatsContainer container, string groupID, string statID, double value) {
		container.setStatVal(groupID, statID, (float)value, float.MinValue, float.MaxValue, null);
	}
	public static void setStatVal(StatsContainer container, string groupID, string statID, float value) {
		container.setStatVal(groupID, statID, value, float.MinValue, float.MaxValue, null);
	}
	public static void setStatValPool(StatsContainer container, string groupID, string statID, float value, float min, float max, string pooledCapStat) {
		// An empty cap name becomes null, so the stat is not marked pooled.
		if (string.IsNullOrEmpty(pooledCapStat)) {
			pooledCapStat = null;
		}
		container.setStatVal(groupID, statID, value, min, max, pooledCapStat);
	}
	
	public static void setStatValMax(StatsContainer container, string groupID, string statID, float value, float min, float max) {
		container.setStatVal(groupID, statID, value, min, max);
	}
	public static void setStatValMax(StatsContainer container, string groupID, string statID, float value, double min, double max) {
		container.setStatVal(groupID, statID, value, (float)min, (float)max);
	}
	
	public static void setStatValMin(StatsContainer container, string groupID, string statID, float value, float min) {
		container.setStatVal(groupID, statID, value, min, float.MaxValue);
	}
	public static void setStatValMin(StatsContainer container, string groupID, string statID, double value, double min) {
		container.setStatVal(groupID, statID, (float)value, (float)min, float.MaxValue);
	}
	
	
	/// <summary>
	/// Creates the group if needed; bounds and the pool cap take effect only when the stat itself
	/// is new, as in StatGroup.setStat.
	/// </summary>
	public void setStatVal(string groupID, string statID, float value, float min = float.MinValue, float max = float.MaxValue, string pooledCapStat = null) {
		if (!this.statGroups.ContainsKey(groupID)) {
			this.createGroup(groupID);
		}
		statGroups[groupID].setStat(statID, value, min, max, pooledCapStat);
	}
	
	public static void setStat(StatsContainer container, string groupID, string statID, float value) {
		container.setStat(groupID, statID, value);
	}
	/// <summary>
	/// Uses the default bounds, so a new stat spans float.MinValue to float.MaxValue; an existing
	/// stat keeps its type.
	/// </summary>
	public void setStat(string groupID, string statID, float value) {
		if (!this.statGroups.ContainsKey(groupID)) {
			this.createGroup(groupID);
		}
		this.statGroups[groupID].setStat(statID, value);
	}
	
	public static void setStat(StatsContainer container, string groupID, string statID, string value) {
		container.setStat(groupID, statID, value);
	}
	public void setStat(string groupID, string statID, string value) {
		if (!this.statGroups.ContainsKey(groupID)) {
			this.createGroup(groupID);
		}
		this.statGroups[groupID].setStat(statID, value);
	}
	
	
	/// <summary>
	/// Never returns null: a missing group and stat are both created, so a misspelled ID leaves an
	/// empty group and a zero stat behind.
	/// </summary>
	public Stat getStat(string groupID, string statID) {
		if (!this.statGroups.ContainsKey(groupID)) {
			this.createGroup(groupID);
		}
		return this.statGroups[groupID].getStat(statID);
	}
	
	public static string getStatString(StatsContainer container, string groupID, string statID) {
		return container.getStatString(groupID, statID);
	}
	public string getStatString(string groupID, string statID) {
		return getStat(groupID, statID).asString;
	}
	
	public static float getStatValue(StatsContainer container, string groupID, string statID) {
		return container.getStatValue(groupID, statID);
	}
	public float getStatValue(string groupID, string statID) {
		return getStat(groupID, statID).asFloat;
	}

	public bool exists(string groupID) {
		return statGroups.ContainsKey(groupID);
	}

	public StatGroup this[string key] {
		get { return this.getGroup(key); }
	}
}
