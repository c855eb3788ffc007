/*
 * Keeps one prototype perk per name, built once from its Lua definition, and hands out clones so
 * each unit holds its own stat values. addPerk must run at least once before getPerk or the static
 * info getters, because the repository dictionary is only created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerkFactory {
    protected static PerkFactory _self;

    public static Dictionary<String, Perk> perksRepository;

    public PerkFactory() {
    }

    public static PerkFactory Self {
        get {
            if (_self == null) {
                _self = new PerkFactory();
            }

            return _self;
        }
    }

	public static void addPerk(string perkName, string tags) {
		if (perksRepository == null) perksRepository = new Dictionary<String, Perk>();
		// Re-adding a name replaces the stored prototype; perks cloned from the earlier one are
		// not touched by this call.
		perksRepository[perkName] = new Perk(perkName, tags);
		perksRepository[perkName].loadPerk();
	}

	public Perk getPerk(string perkName) {
		if (PerkFactory.perksRepository.ContainsKey(perkName)) {
			// Clones rather than returning the prototype, so a unit can change the perk's stats
			// without affecting other units; unknown names log and return null, which
			// RPGUnit.addPerk checks for.
			return PerkFactory.perksRepository[perkName].clonePerk();
		} else {
			Debug.LogError("Perk not found in repository: " + perkName);
			return null;
		}
	}

	public static string getPerkInfoString(string perkName, string group, string stat) {
		return PerkFactory.perksRepository[perkName].perkStats[group][stat].asString;
	}

	public static float getPerkInfoFloat(string perkName, string group, string stat) {
		return PerkFactory.perksRepository[perkName].perkStats[group][stat].asFloat;
	}

}
