using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

/// <summary>
/// this class represents a bonus/malus that can be applied
/// or removed on an rpgUnit instance
/// it's basically an extension of the RPGUnit class
/// </summary>
public class Perk {
	public RPGUnit perkSourceRpgUnit;
	public StatsContainer perkStats;
	public PerkMode mode;
	public float perkDuration;
	public float[] perkDynamicParameters;

	public bool perkUnique = false;
	public bool perkNotified = false;
	public String perkType;
	public String perkIcons;
	public int perkPhase;

	public string[] tags;
	public List<Stat>[] statsByType;

	#region Constructors
	public Perk() { }
	public Perk(string _perkType, string _perkTags) {
        // One list per stat type, indexed by the integer value of each stat's StatType. applyPerks
        // reads the rebase, add, multiply and replace lists from here.
        statsByType = new List<Stat>[5];
        for (int i = 0; i < statsByType.Length; ++i) {
            statsByType[i] = new List<Stat>();
        }
		
        perkType = _perkType;
		perkStats = new StatsContainer();
		// Tags are split on commas and empty entries are dropped, so "a,,b" gives two tags and an
		// empty string gives none.
		tags = _perkTags.Split(
			new String[] {","},
			StringSplitOptions.RemoveEmptyEntries
		);
	}

	#endregion
	#region internal methods
	public void loadPerk() {
		// The Lua createPerk_ function must fill perkStats first, because everything below reads
		// from it.
		LuaManager.executeFunctionIfExists("createPerk_" + perkType, new object[] { perkStats });
		String modeS = perkStats.getStatString("PerkInfo","Mode");
		switch (modeS) {
		case "oneshot":
			mode = PerkMode.oneShot;
			break;
		case "timed":
			mode = PerkMode.timed;
			break;
		// Any mode string not matched above falls back to permanent, so this case and the default
		// give the same result.
		case "permanet":
			mode = PerkMode.permanent;
			break;
		default:
			mode = PerkMode.permanent;
			break;
		}
		perkDuration = perkStats.getStatValue ("PerkInfo", "Duration");
		// Unique and Notified count as true only when the stat equals exactly 1.
		perkUnique = perkStats.getStatValue ("PerkInfo", "Unique") == 1.0f;
		perkNotified = perkStats.getStatValue ("PerkInfo", "Notified") == 1.0f;
		perkIcons = perkStats.getStatString("PerkInfo", "Icons");
		// The phase is floored here. addPerk later clamps it into the unit's phase range.
		perkPhase = Mathf.FloorToInt(perkStats["PerkInfo"]["Phase"].asFloat);
		
		// The PerkInfo group holds metadata only, so it is never sorted into the modifier lists.
		foreach(KeyValuePair<string, StatGroup> sg in perkStats.statGroups) {
			if (sg.Key != "PerkInfo") {
				foreach(KeyValuePair<string,Stat> s in sg.Value.stats) {
			        statsByType[(int)s.Value.type].Add(s.Value);
				}
			}
		}
	}

	/// <summary>
    /// this method create a new instance of the same perk. 
	/// it simplifies the factory return
    /// </summary>
    /// <returns>a clone of the perk.</returns>
	public Perk clonePerk() {
		// The lists are rebuilt from the cloned container, so they point at the clone's stats and
		// not at the template's.
		Perk prk = new Perk (perkType, string.Empty);
		prk.perkStats = perkStats.clone();
		foreach (KeyValuePair<string, StatGroup> sg in prk.perkStats.statGroups) {
			if (sg.Key != "PerkInfo") {
				foreach (KeyValuePair<string, Stat> s in sg.Value.stats) {
					prk.statsByType[(int)s.Value.type].Add(s.Value);
				}
			}
		}
		prk.mode = mode;
		prk.perkUnique = perkUnique;
		prk.perkNotified = perkNotified;
		prk.perkIcons = perkIcons;
		prk.perkDuration = perkDuration;
		prk.perkPhase = perkPhase;
		// The tags array is shared with the source perk, not copied.
		prk.tags = tags;
		return prk;
	}

	/// <summary>
	/// This function performs a whole perk sum to 
	/// a different perk. It's done via brutal 
	/// stats copy.
	/// </summary>
	/// <param name="perkToAdd">the custom perk to cast</param>
	public void hijackWholePerkAndSum(Perk perkToAdd)
	{
		//iterates through all the stats byType lists
		for (int t = 0; t < perkToAdd.statsByType.Length; ++t)
		{
			for (int s = 0; s < perkToAdd.statsByType[t].Count; ++s)
			{
				bool branchMatched = false;
				for (int hs = 0; hs < statsByType[t].Count; hs++)
				{
					// Matching is by stat id within the same type list only; the group is not
					// compared. Every entry with that id gets the sum. For example, an add stat of
					// 2 plus an incoming 3 becomes 5.
					if (statsByType[t][hs].id == perkToAdd.statsByType[t][s].id)
					{
						branchMatched = true;
						statsByType[t][hs]._valueF += perkToAdd.statsByType[t][s]._valueF;
					}
				}
				if (!branchMatched)
				{
					// file this stat holder according to current one
					// create a new group for stat
					if (!perkStats.statGroups.ContainsKey(perkToAdd.statsByType[t][s].idGroup))
					{
						perkStats.statGroups.Add(
							perkToAdd.statsByType[t][s].idGroup,
							new StatGroup(perkToAdd.statsByType[t][s].idGroup)
						);
					}
                    StatGroup g = perkStats.statGroups[perkToAdd.statsByType[t][s].idGroup];
                    // An unmatched stat is added as a new stat with the incoming value, typed by
                    // the list index it came from.
                    Stat x = new Stat(perkToAdd.statsByType[t][s].id, perkToAdd.statsByType[t][s]._valueF, (StatType)t);
					x.idGroup = perkToAdd.statsByType[t][s].idGroup;
					x.group = g;
                    g.stats.Add(perkToAdd.statsByType[t][s].id, x);
                    statsByType[t].Add(x);
				}
			}
		}
	}

	/// <summary>
	/// This function is to be used for both notifying bonuses to armoury
	/// and for input from lua.
	/// </summary>
	/// <param name="statType">The type of stat that we're hijacking</param>
	/// <param name="groupDotStat">The stat name in the FORMAT (STATGROUP.STATNAME)</param>
	/// <param name="newValue">The new value that the targeted stat will take</param>
	/// <returns>if the operation succeded.</returns>
	public bool hijackStatFloatValue(StatType statType, string groupDotStat, float newValue, bool forceStatAddition = false)
	{
		List<Stat> statsRef = this.statsByType[(int)statType];
		// The stat must be written as "Group.Stat". A string without a dot leaves lr[1] out of
		// range.
		string[] lr = groupDotStat.Split(new string[]{"."}, StringSplitOptions.None);
		// brutal hijacking
		bool updated = false;
        for (int s = 0; s < statsRef.Count; ++s)
		{
			// Only the first matching stat is overwritten.
			if (statsRef[s].idGroup == lr[0] && statsRef[s].id == lr[1])
			{
				statsRef[s]._valueF = newValue;
				updated = true;
				break;
			}
		}
		if (!updated && forceStatAddition) {
			if (!perkStats.statGroups.ContainsKey(lr[0]))
			{
				perkStats.statGroups.Add(lr[0], new StatGroup(lr[0]));
			}
			StatGroup g = perkStats.statGroups[lr[0]];
			Stat x = new Stat(lr[1], newValue, statType);
			x.idGroup = lr[0];
			x.group = g;
			g.stats.Add(lr[1], x);
			statsByType[(int)statType].Add(x);
			updated = true;
		}
		// The recalculation is deferred and targets the source unit. The failure is logged only
		// when a source unit is set.
		if (this.perkSourceRpgUnit != null) {
			this.perkSourceRpgUnit.recalcPerks (false);
			if (!updated)
				Debug.LogError ("Failed to Hijack Stat " + groupDotStat + " on rpgUnit " + this.perkSourceRpgUnit.unitID);
		}
		return updated;
        
	}


	#endregion
	#region delegates

	public void doPerk(RPGUnit target, RPGUnit source) {
		LuaManager.executeFunctionIfExists("doPerk_" + perkType, new System.Object[] { this, target, source });
	}

    public void onPerkAttached(RPGUnit target, RPGUnit source) {
		LuaManager.executeFunctionIfExists("onPerkAttached_" + perkType, new System.Object[] { this, target, source });
	}

    public void onPerkRemoved(RPGUnit target, RPGUnit source) {
		LuaManager.executeFunctionIfExists("onPerkRemoved_" + perkType, new System.Object[] { this, target, source });
	}

	#endregion
}
