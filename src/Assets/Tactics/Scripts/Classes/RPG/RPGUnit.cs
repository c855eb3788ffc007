/*
 * Holds one unit's base stat sheet (objectStats) and a derived sheet (computedStats) rebuilt from
 * it by applying attached perks and Lua rule calculators. Perks are tracked by mode (permanent
 * list, timed dictionary of start times, unique multiplicity table) and also by phase, and the
 * phase lists drive both stat application and lookups. Changes usually only raise a flag, and
 * lateUpdate then performs a single recalculation and expires timed perks. A looping one-second
 * easing adds per-second timed modifiers to pooled stats. init must be called before any other
 * member because it creates the containers and lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Object = System.Object;

public class RPGUnit {
	#region Constants and statics.
	[Obsolete]
	public class Constants {
		public const String c_timedName = "_TIMEDMODIFIER";
        public const String c_pooledName = "Cumulative";
	}
    /// <summary>
    /// Stat groups named "StatsTier1", "StatsTier2" and so on apply only in that recalculation
    /// pass; every other group, plus "StatsTier0", applies in pass 0 (see checkTier).
    /// </summary>
    public const string RECALC_TIER_GROUP_PREFIX = "StatsTier";
    public const string RemoveOnDeathTag = "RemoveOnDeath";
    public const string SavegamePersistentTag = "Savegame";

	#endregion
	#region fields
	/// <summary>
	/// Base values created by the Lua createStats_ function; the pooled group here holds current
	/// resource values that are edited directly and clamped rather than recomputed.
	/// </summary>
	public StatsContainer objectStats;
	/// <summary>
	/// Derived values overwritten from objectStats at the start of every calculateStats, so
	/// anything written here directly is lost on the next recalculation.
	/// </summary>
	public StatsContainer computedStats;
	public Inventory inventory;
	
	/// <summary>
	/// Valid phases are 0 to 4; addPerk and addSharedPerk clamp out-of-range phases into this
	/// range.
	/// </summary>
	public const int PERK_NUM_PHASES = 5;
	
	public List<Perk> permanentPerks;
	/// <summary>
	/// Maps each timed perk to its start time on EvilTimer.timers[0]; lateUpdate removes it once
	/// that time passes start + perkDuration.
	/// </summary>
	public Dictionary<Perk, float> timedPerks;
	/// <summary>
	/// Every attached perk of every mode, grouped by phase; one-shot perks live only here until the
	/// next applyPerks removes them.
	/// </summary>
	public List<Perk>[] perksByPhase;

	/// <summary>
	/// Set by recalcPerks(false) and cleared at the end of calculateStats, so many changes in one
	/// frame cost a single recalculation.
	/// </summary>
	private bool recalcPerksAtFrameEnd = false;

    /// <summary>
    /// Both the period of the timed-modifier easing loop and the multiplier applied to each
    /// per-second rate on every tick.
    /// </summary>
    public const float timedModifiersTimer = 1.0f;

	public bool paused;
	public string unitID;
	public GameUnit parentGameUnit;
	public string objectType;

	private Easing timedEasing;
	/// <summary>
	/// One entry per unique perk type; for permanent uniques the multiplicity counts how many adds
	/// are still outstanding.
	/// </summary>
	private Dictionary<string, UniqueMultiplePerk> myUniquePerks = new Dictionary<string, UniqueMultiplePerk>();
	/// <summary>
	/// Reused buffer so timed perks are collected during enumeration of timedPerks and removed only
	/// afterwards.
	/// </summary>
	private List<Perk> completedTimedPerks = new List<Perk>();

	#endregion
	#region delegates
	public delegate void OnStatsChanged();
	public event OnStatsChanged onStatsRecalculated;

    public delegate void EquipDelegate(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit, 
                                        InventorySlotContainer.EquipConfirmDelegate confirmDelegate, InventorySlotContainer.EquipAnimationEndDelegate animEndDelegate,
                                        InventorySlotContainer.OtherSlotEquipAnimationEndDelegate otherSlotEquipAnimEndDelegate);
	 public event EquipDelegate onEquipItem;

    public delegate void UnequipDelegate(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit,
                                        InventorySlotContainer.UnequipConfirmDelegate confirmDelegate, InventorySlotContainer.UnequipAnimationEndDelegate animEndDelegate,
                                        InventorySlotContainer.OtherSlotUnequipAnimationEndDelegate otherSlotUnequipAnimEndDelegate);
	public event UnequipDelegate onUnequipItem;

	public delegate void OnPerkEvent(String perkName);
	public event OnPerkEvent onPerkAdded;
	public event OnPerkEvent onPerkRemoved;
	public event OnPerkEvent onUniquePerkRisedMultiplicity;
	public event OnPerkEvent onUniquePerkLoweredMultiplicity;

	public delegate void OnTimedStatsRecalc();
	public event OnTimedStatsRecalc onTimedStatsRecalc;
	
	#endregion
	#region equipping

	/// <summary>
	/// Raises onEquipItem for every occupied slot with null delegates; the event is invoked without
	/// a null check, so at least one subscriber must be attached first.
	/// </summary>
	public void initOnEquipCallback() {
		foreach(string contName in this.inventory.containers.Keys) {
			InventorySlotContainer cnt = this.inventory.containers[contName];
			for(int i = 0; i < cnt.slots.Length; ++i) {
				if (cnt.slots[i] != null)
					onEquipItem (cnt, i, cnt.slots [i], null, null, null);
			}
		}
	}

	#endregion

	#region init
	/// <summary>
	/// This unit has quite heavy inits.
	/// See the code we need to provide to the engine at rule init time in LUA.
	/// 
	/// devnotes
	/// there are different kind of parameters in an rpgunit:
	/// - invariable, permanent
	/// - invariable, timed
	/// - variable, permanent
	/// - variable, timed
	///		we have to catch the value of timed variable states exactly at the time of application of
	///		the perk.
	/// </summary>
	/// <param name="_objectType">the fullwise qualifier of the object.</param>
	public void init(String _objectType) {
		// Also serves as the easing group name, which pause and play use to stop and resume this
		// unit's timers.
		unitID = "Unit_" + UnityEngine.Random.Range (100000000,999999999);

		this.objectType = _objectType;
		
		this.computedStats = new StatsContainer ();
		
		this.permanentPerks = new List<Perk> ();
        this.timedPerks = new Dictionary<Perk, float> ();
		
		this.perksByPhase = new List<Perk>[PERK_NUM_PHASES];
		for (int i = 0; i < PERK_NUM_PHASES; i++) {
			this.perksByPhase [i] = new List<Perk> (); 	
		}
		
		// Must run before the onStatChange subscription below, since it is what assigns
		// objectStats.
		loadStatsFor (objectType);
        // Every change to a pooled stat is clamped at once, keeping it between its min and its
        // cap.
        objectStats.onStatChange += delegate(Stat stat) {
            
            if (stat.idGroup == Constants.c_pooledName) {
                clampStat(stat);
            }
        
        };
		// Deferred to lateUpdate; loadStatsFor has already computed the stats once.
		recalcPerks (false);
		calcTimedStats (objectType);
	}

	public bool checkStat(string groupID, string ID) {
		return this.objectStats.exists (groupID) && this.objectStats [groupID].exists (ID);
	}

	public bool checkStatGroup(string groupID) {
		return this.objectStats.exists (groupID);
	}

	public void calcTimedStats(String _objectType) {
		// Runs 0 to 1 over one second, looping; each completed loop calls doCalcTimedStats, giving
		// one timed-modifier tick per second while the unitID group plays.
		timedEasing = Easing.easeFloat(0, 1, timedModifiersTimer, EasingType.Linear, unitID, RenderTimerType.EvilGameplay);
		timedEasing.setOnEasingComplete(doCalcTimedStats);
		timedEasing.loopMe(EasingLoopType.Loop);
	}
	
	/// <summary>
	/// Without a cap stat the value goes to its fixed max; with one, the cap is read from
	/// computedStats, so it reflects perks and should be used after a recalculation.
	/// </summary>
	public void refillPooledStatToMax (String statName) {
		Stat stat = objectStats[Constants.c_pooledName][statName];
		
		if (stat.pooledCapStat.IsNullOrEmpty()) {	// pool min and max clamp.
			stat.asFloat = stat.max;
		}
		else {	// variable level cap (tipically dynamic stat watch, like life or mana).
			// pooledCapStat must be exactly "Group.Stat"; a name with no dot leaves index 1 out of
			// range.
			string[] categoryDotStatPairString = stat.pooledCapStat.Split('.');
			stat.asFloat = computedStats[categoryDotStatPairString[0]][categoryDotStatPairString[1]].asFloat;
		}
	}
	
	public void emptyPooledStatToZero(String statName) {
		Stat stat = objectStats[Constants.c_pooledName][statName];
		stat.asFloat = 0;
	}

	
	// 1. does the actual checks while the unit is alive.
	private void doCalcTimedStats(Easing es) {
		calcTimedStatsModifiers (objectType);
	}

	/// <summary>
	/// For each stat in the computed "Cumulative_TIMEDMODIFIER" group, adds rate ×
	/// timedModifiersTimer to the pooled stat of the same id and clamps it. Example: rate −2,
	/// current value 10 → 8 after one tick.
	/// </summary>
	public void calcTimedStatsModifiers(String _objectType) {
		foreach (KeyValuePair<string, Stat> ts in computedStats[Constants.c_pooledName + Constants.c_timedName].stats) {
			// Strips the timed suffix from the group name, e.g. "Cumulative_TIMEDMODIFIER" minus
			// 15 characters gives "Cumulative".
			string pooledGroup = ts.Value.idGroup.Substring(0, ts.Value.idGroup.Length - Constants.c_timedName.Length);
			objectStats[pooledGroup][ts.Value.id]._valueF += computedStats[ts.Value.idGroup][ts.Value.id].asFloat * timedModifiersTimer;
			clampStat(objectStats[pooledGroup][ts.Value.id]);
		}
		if (onTimedStatsRecalc != null)
			onTimedStatsRecalc();
	}

	public void initializeTimedEngine() {
		List<KeyValuePair<string, string>> timedStats = new List<KeyValuePair<string, string>>();
		foreach (KeyValuePair<string, Stat> ps in objectStats[Constants.c_pooledName].stats) {
			timedStats.Add(new KeyValuePair<string, string>(ps.Value.idGroup + Constants.c_timedName, ps.Value.id));
		}
		foreach (KeyValuePair<string, string> ts in timedStats) {
			if (objectStats[ts.Key][ts.Value].asFloat == 0f)
				continue;
		}
	}
	
	#endregion

	#region GuessWho Resolver fields and methods
	/// <summary>
	/// When true, the Lua createStats_ function runs once per object type and later units receive
	/// clones of the cached sheet and inventory.
	/// </summary>
	public static bool cachingEnabled = false;
	public static Dictionary<string, InternalCache> cachedRpgStats = new Dictionary<string, InternalCache>();

	// caching implementation
	public class InternalCache {
		public StatsContainer statsContainer;
		public Inventory inventory;
	}

	public static void getRpgUnitStats(string objectType, RPGUnit unit) {
		InternalCache s = null;
		// A cache hit skips the Lua call entirely, so any side effects that function has on the
		// unit happen only for the first unit of each type.
		if (RPGUnit.cachingEnabled && RPGUnit.cachedRpgStats.TryGetValue(objectType, out s)) {
			unit.objectStats = s.statsContainer.clone();
			// The inventory clone is bound to the new unit here, while the cached copy is stored
			// unbound (clone(null)).
			unit.inventory = s.inventory.clone(unit);
		}
		else {
			unit.objectStats = new StatsContainer ();
			unit.inventory = new Inventory(unit);
            LuaManager.executeFunctionIfExists("createStats_" + objectType, new object[] { unit, unit.objectStats });
			if (RPGUnit.cachingEnabled) {
				RPGUnit.cachedRpgStats.Add(objectType, 
				                           new InternalCache() {
						statsContainer = unit.objectStats.clone (),
						inventory = unit.inventory.clone (null)
					});
			}
		}
	}
	#endregion

	#region aux
	/// <summary>
	/// Calls the statCreator LUA function instance declared for 
	/// the target object type.
	/// </summary>
	/// <param name="_objectType">the LUA function reference</param>
	public void loadStatsFor(String _objectType) {
		// Order matters: the stats must exist before clamps are copied, and clamps must be set
		// before the first calculation.
		RPGUnit.getRpgUnitStats (_objectType, this);
		setClamps();
		initializeTimedEngine();
		calculateStats ();
	}

	/// <summary>
	/// Copies only stats flagged overwriteDefault, or all when forceOverwrite is true, into
	/// objectStats; every destination group and stat is looked up by the source's keys.
	/// </summary>
	public void applyStats(StatsContainer stats, bool forceOverwrite = false) {
		foreach(String groupID in stats.statGroups.Keys) {
			applyStats(stats.statGroups[groupID], forceOverwrite);
		}
	}
	
	public void applyStats(StatGroup group, bool forceOverwrite = false) {
		foreach(String key in group.stats.Keys) {
			Stat source = group.stats[key];
			// Generics.ID is always copied and its source stat is permanently flagged, so later
			// applyStats calls copy it too.
			if (group.idGroup == "Generics" && source.id == "ID") {
				source.overwriteDefault = true;
			}
			if (source.overwriteDefault || forceOverwrite)
			{
				Stat destination = objectStats[group.idGroup][key];
				destination.readFrom(source);
			}
		}
	}


	/// <summary>
	/// Copies each base stat's min and max onto the matching computedStats entry so clamping of
	/// derived values uses the same bounds.
	/// </summary>
	public void setClamps() {
		foreach(KeyValuePair<string, StatGroup> sg in objectStats.statGroups) {
			foreach(KeyValuePair<string, Stat> ss in sg.Value.stats) {
				objectStats[ss.Value.idGroup][ss.Value.id].min = ss.Value.min;
				objectStats[ss.Value.idGroup][ss.Value.id].max = ss.Value.max;
				computedStats[ss.Value.idGroup][ss.Value.id].min = ss.Value.min;
				computedStats[ss.Value.idGroup][ss.Value.id].max = ss.Value.max;
			}
		}
	}
	
	/// <summary>
	/// Attaches the given instance as is: no clone, no unique bookkeeping, and it goes to
	/// permanentPerks whatever its mode, so the same object can be shared by several units.
	/// </summary>
	public void addSharedPerk(Perk perk) {
		permanentPerks.Add (perk);
		if (onPerkAdded != null) onPerkAdded (perk.perkType);
		this.perksByPhase[Mathf.Clamp(perk.perkPhase, 0, PERK_NUM_PHASES - 1)].Add(perk);
		perk.onPerkAttached (this, perk.perkSourceRpgUnit);
		perk.doPerk (this, perk.perkSourceRpgUnit);
		this.recalcPerks(false);
	}

	public void removeSharedPerk(Perk prk) {
		permanentPerks.Remove (prk);
		this.perksByPhase[prk.perkPhase].Remove(prk);
		if (onPerkRemoved != null) onPerkRemoved (prk.perkType);
		prk.onPerkRemoved (this, prk.perkSourceRpgUnit);
		this.recalcPerks(false);
	}
	
	/// <summary>
	/// Clones the perk from the factory, applies unique rules, stores it by mode and phase, runs
	/// the Lua attach and do hooks, then flags a recalculation; returns the instance actually
	/// attached, or null for an unknown name.
	/// </summary>
	public Perk addPerk(String perkName, RPGUnit perkOriginRpgUnit = null) {
		Perk prk = PerkFactory.Self.getPerk(perkName);

		if (prk == null) return null;
		if (perkOriginRpgUnit != null) prk.perkSourceRpgUnit = perkOriginRpgUnit;

		if (prk.perkUnique) {
			// A repeat add of a unique perk returns the existing instance and discards the new
			// clone without calling any of its hooks.
			if (myUniquePerks.Count != 0 && myUniquePerks.ContainsKey(perkName)) {
				// CASE type specific logic
				switch(prk.mode) {
				case PerkMode.timed:
					// Timed unique: restarts the existing instance's timer instead of stacking.
					// Example: duration 5, added at 10 and again at 13, it now expires after 18.
					this.timedPerks[myUniquePerks[perkName].perk] = EvilTimer.timers[0].time;
					break;
				case PerkMode.permanent:
					// Permanent unique: only the counter rises; the perk stays attached once, so
					// its stats are applied once whatever the multiplicity.
					myUniquePerks[perkName].multiplicity++;
					if (onUniquePerkRisedMultiplicity != null) onUniquePerkRisedMultiplicity(perkName);
					break;
				}
				// RETURN
				return myUniquePerks[perkName].perk;
			}
			// multiplicity management
			myUniquePerks.Add(perkName, 
			                  new UniqueMultiplePerk() { 
						perk = prk,
						multiplicity = 1
					});
		}
		if (onPerkAdded != null) onPerkAdded (prk.perkType);
		// CASE type specfici actions
		switch (prk.mode) {
		// One-shot perks go only into perksByPhase; applyPerks applies them once and then removes
		// them.
		case PerkMode.oneShot:
			break;
		case PerkMode.permanent:
			permanentPerks.Add (prk);
			break;
		case PerkMode.timed:
			this.timedPerks.Add(prk, EvilTimer.timers[0].time);
			break;
		}
		// Out-of-range phases are clamped, e.g. 7 goes to phase 4 and −1 to phase 0.
		this.perksByPhase[Mathf.Clamp(prk.perkPhase, 0, PERK_NUM_PHASES - 1)].Add(prk);
		prk.onPerkAttached(this, prk.perkSourceRpgUnit);
		prk.doPerk(this, prk.perkSourceRpgUnit);
		this.recalcPerks(false);
		return prk;
	}

	private class UniqueMultiplePerk {
		public Perk perk;
		public int multiplicity;
	}
	
	/// <summary>
	/// Searches permanent perks first, then timed ones, and removes only the first match; one-shot
	/// perks are in neither collection, so they are never found here.
	/// </summary>
	public void removePerk(string perkType, bool ignoreUniquesMultiplicity = false) {
		Perk prkTarget = null;
		foreach(Perk prk in permanentPerks) {
			if (prk.perkType == perkType) {
				prkTarget = prk;
				break;
			}
		}
		if (prkTarget != null) {
			removePerk(prkTarget, ignoreUniquesMultiplicity);
			return;
		}
		foreach(Perk prk in timedPerks.Keys) {
			if (prk.perkType == perkType) {
				prkTarget = prk;
				break;
			}
		}
		if (prkTarget != null) {
			removePerk(prkTarget, ignoreUniquesMultiplicity);
			return;
		}
	}
	
	/// <summary>
	/// Detaches a perk from its mode collection and its phase list, raises onPerkRemoved, runs the
	/// Lua removal hook and flags a recalculation.
	/// </summary>
	public void removePerk(Perk prk, bool ignoreUniquesMultiplicity = false) {
		switch (prk.mode) {
		case PerkMode.oneShot:
			break;
		case PerkMode.permanent:
			if (prk.perkUnique) {
				// The unique entry must exist for this type. Example: multiplicity 2 → 1,
				// onUniquePerkLoweredMultiplicity fires and the method returns with the perk still
				// attached; the next removal reaches 0 and detaches it.
				if (--myUniquePerks[prk.perkType].multiplicity <= 0 || ignoreUniquesMultiplicity) {
					myUniquePerks.Remove(prk.perkType);
				}
				else {
					if (onUniquePerkLoweredMultiplicity != null) onUniquePerkLoweredMultiplicity(prk.perkType);
					return;
				}
			}
			permanentPerks.Remove(prk);
			break;
		case PerkMode.timed:
			if (prk.perkUnique) {
				myUniquePerks.Remove(prk.perkType);
			}
			timedPerks.Remove(prk);
			break;
		}

		this.perksByPhase[prk.perkPhase].Remove(prk);

		if (onPerkRemoved != null) onPerkRemoved(prk.perkType);
		prk.onPerkRemoved(this, prk.perkSourceRpgUnit);
		recalcPerks(false);
			
	}
	
	/// <summary>
	/// Matches are collected first because removePerk edits the phase lists that are being
	/// enumerated.
	/// </summary>
	public void removeAllPerksWithTag(String tag) {
		List<Perk> removables = new List<Perk>();
		for (int i = 0; i < this.perksByPhase.Length; ++i) {
			foreach(Perk prk in this.perksByPhase[i]) {
				foreach(string tgx in prk.tags) {
					if (tgx == tag) {
						removables.Add(prk);
						break;
					}
				}
			}
		}
		foreach(Perk prr in removables) {
			this.removePerk(prr);
		}
		removables.Clear();
	}
	
	/// <summary>
	/// Returned in phase order, phase 0 first, so one-shot perks not yet applied are included.
	/// </summary>
	public Perk[] getAllPerks() {
		List<Perk> lret = new List<Perk>();
		for (int i = 0; i < this.perksByPhase.Length; ++i) {
			foreach(Perk prk in this.perksByPhase[i]) {
				lret.Add(prk);
			}
		}
		return lret.ToArray();
	}

	/// <summary>
	/// First match in phase order; a unique perk has only one instance, other types can have
	/// several and only the lowest-phase one is returned.
	/// </summary>
	public Perk getPerk(string perkType) {
		for (int i = 0; i < this.perksByPhase.Length; ++i) {
			foreach(Perk prk in this.perksByPhase[i]) {
				if (prk.perkType == perkType) {
					return prk;
				}
			}
		}
		return null;
	}

	public bool hasPerk(string perkType) {
		for (int i = 0; i < this.perksByPhase.Length; ++i) {
			foreach(Perk prk in this.perksByPhase[i]) {
				if (prk.perkType == perkType) {
					return true;
				}
			}
		}
		return false;
	}

	public Perk[] getAllPerksWithTag(String tag) {
		List<Perk> lret = new List<Perk>();
		for (int i = 0; i < this.perksByPhase.Length; ++i) {
			foreach(Perk prk in this.perksByPhase[i]) {
				foreach(string tgx in prk.tags) {
					if (tgx == tag) {
						lret.Add(prk);
						break;
					}
				}
			}
		}
		return lret.ToArray();
	}

	#region recalc methods

	/// <summary>
	/// The default only sets the flag, so several changes in a frame lead to a single
	/// calculateStats in lateUpdate; immediate recalculates now.
	/// </summary>
	public void recalcPerks(bool immediate = false) {
        if (immediate)
            calculateStats();
        else
		    this.recalcPerksAtFrameEnd = true;
	}

    /// <summary>
    /// Example: "Combat" and "StatsTier0" pass tier 0, "StatsTier2" passes only tier 2, and
    /// "StatsTier10" is excluded from tier 0 and matches only tier 10.
    /// </summary>
    private bool checkTier(string group, int tier) {
        if (tier == 0)
            return (!group.StartsWith(RECALC_TIER_GROUP_PREFIX) || group == RECALC_TIER_GROUP_PREFIX+"0");
        else
            return (group == RECALC_TIER_GROUP_PREFIX + tier.ToString());
    }

	/// <summary>
	/// Within each phase, all perks' stats are applied in the order rebase, add, multiply, replace,
	/// and later phases act on earlier results. Example in one phase: base 10, add 5, multiply 2 →
	/// (10 + 5) × 2 = 30; a replace in that phase overrides this.
	/// </summary>
	private void applyPerks(int recalcTier) {
        List<Perk> removables = new List<Perk>();

        for (int p = 0; p < PERK_NUM_PHASES; ++p)
        {
            List<List<Stat>> statsBuffer = new List<List<Stat>>(4);
            for (int bufIdx = 0; bufIdx < 4; bufIdx++)
            {
                statsBuffer.Add(new List<Stat>());
            }

            foreach(Perk perk in this.perksByPhase[p]) {
                foreach(Stat st in perk.statsByType[(int)StatType.rebase]) {
                    statsBuffer[0].Add(st);
                }
                foreach(Stat st in perk.statsByType[(int)StatType.add]) {
                    statsBuffer[1].Add(st);
                }
                foreach(Stat st in perk.statsByType[(int)StatType.multiply]) {
                    statsBuffer[2].Add(st);
                }
                foreach(Stat st in perk.statsByType[(int)StatType.replace]) {
                    statsBuffer[3].Add(st);
                }
                // One-shot perks are collected, never removed mid-loop, because removePerk would
                // change the phase list being enumerated.
                if (perk.mode == PerkMode.oneShot)
                    removables.Add(perk);
            }
            
            foreach(Stat stat in statsBuffer[0]) {            
                if (checkTier(stat.group.idGroup, recalcTier))
                    applySubstitutive(stat);
            }
            foreach(Stat stat in statsBuffer[1]) {
                if (checkTier(stat.group.idGroup, recalcTier))
                    applyAdditive(stat);
            }
            foreach(Stat stat in statsBuffer[2]) {
                if (checkTier(stat.group.idGroup, recalcTier))
                    applyMultiplicative(stat);
            }
            foreach(Stat stat in statsBuffer[3]) {
                if (checkTier(stat.group.idGroup, recalcTier))
                    applySubstitutive(stat);
            }
        }
		
		
		// DELETE ALL THE ONE SHOT PERK THAT WHERE APPLIED ON THIS CICCLE
		foreach(Perk rm in removables) {
			// removePerk sets the recalc flag, but calculateStats clears it when it finishes, so
			// computedStats keeps the one-shot's values until something else triggers a
			// recalculation.
			removePerk(rm);
		}
	}

	/// <summary>
	/// Resets computed values to the base values, applies tier-0 perks, then alternates Lua
	/// ruleStatCalculator{n}_{type} calls with tier-n perks and clamping while the call returns
	/// true. Example with calculators 1 and 2: tier 0, calc1, tier 1, clamp, calc2, tier 2, clamp,
	/// the call for 3 returns false, stop.
	/// </summary>
	public void calculateStats() {
		foreach(KeyValuePair<string, StatGroup> sg in objectStats.statGroups) {
			foreach(KeyValuePair<string, Stat> sp in sg.Value.stats) {
				computedStats[sp.Value.idGroup][sp.Value.id]._valueF = sp.Value.asFloat;
				computedStats[sp.Value.idGroup][sp.Value.id]._valueS = sp.Value.asString;
			}
		}

        int recalculationCounter = 0;
		applyPerks(recalculationCounter++);           // NOTIFIES ALSO PERM PERKS!!
		// The type suffix comes from Generics.Type, falling back to "Default" when it is empty.
		string luatype = "Default";	// if it's not typed we set it to default.
		                            // if this passage does not make sense there is something wrong
		                            // in the stat sheet.
		if (objectStats["Generics"]["Type"].asString != string.Empty)
			luatype = objectStats ["Generics"] ["Type"].asString;

        bool terminatesDirectly = false;
		do {
            terminatesDirectly = !LuaManager.executeFunctionIfExists("ruleStatCalculator" + recalculationCounter +
								 "_" + luatype, new System.Object[] { this.computedStats, this.objectStats, this});
            if (!terminatesDirectly) {
				this.applyPerks (recalculationCounter++);
                clampAllStats();
			}
		} while (!terminatesDirectly);

		// Cleared only after every pass, so recalcPerks(false) calls made during the passes are
		// dropped.
		this.recalcPerksAtFrameEnd = false;

		if (onStatsRecalculated != null)
			onStatsRecalculated();
	}
	
	/// <summary>
	/// Copies both the float and string values, so a rebase or replace stat fully overwrites the
	/// target.
	/// </summary>
	public void applySubstitutive(Stat stat) {
        this.computedStats[stat.idGroup][stat.id]._valueF = stat.asFloat;
        this.computedStats[stat.idGroup][stat.id]._valueS = stat.asString;
	}
	
	/// <summary>
	/// Only the float value is scaled; a multiplier of 1 leaves the value unchanged and 0 zeroes
	/// it.
	/// </summary>
	public void applyMultiplicative(Stat stat) {
        this.computedStats[stat.idGroup][stat.id]._valueF *= stat.asFloat;
	}
	
	public void applyAdditive(Stat stat) {
        this.computedStats[stat.idGroup][stat.id]._valueF += stat.asFloat;
	}
	
	/// <summary>
	/// For the pooled group the current values in objectStats are clamped, not the computed copies;
	/// every other group is clamped in computedStats.
	/// </summary>
	public void clampAllStats() {
		foreach(KeyValuePair<string, StatGroup> sg in computedStats.statGroups) {
			if (sg.Value.idGroup == Constants.c_pooledName) {
				foreach (KeyValuePair<string, Stat> ss in objectStats[sg.Value.idGroup].stats) {
					clampStat(ss.Value);
				}
			} else
				foreach(KeyValuePair<string, Stat> ss in sg.Value.stats) {
					clampStat(ss.Value);
				}
		}
	}
	
	/// <summary>
	/// Pooled stats use their cap stat's computed value as the upper bound instead of max. Example:
	/// cap 80, value 95 → 80.
	/// </summary>
	public void clampStat(Stat statToClamp) {
		if (!statToClamp.isPooled)
			statToClamp._valueF = Mathf.Clamp(statToClamp.asFloat, statToClamp.min, statToClamp.max);
		else
			statToClamp._valueF = Mathf.Clamp(statToClamp.asFloat, statToClamp.min, getPooledCapValue(statToClamp.id));
	}

	public void clampPooledStats() {
		foreach(KeyValuePair<string, StatGroup> sg in computedStats.statGroups) {
			if (sg.Value.idGroup == Constants.c_pooledName) {
				foreach (KeyValuePair<string, Stat> ss in objectStats[sg.Value.idGroup].stats) {
					clampStat(ss.Value);
				}
			}
		}
	}

	/// <summary>
	/// Looks the id up in the base pooled group and returns the computed value of its "Group.Stat"
	/// cap, so caps follow perks; returns NaN with an error log for non-pooled stats.
	/// </summary>
	public float getPooledCapValue(string statID) {
		Stat stat = objectStats[Constants.c_pooledName][statID];

		if (stat.isPooled) {
			string[] categoryDotStatPairString = stat.pooledCapStat.Split('.');
			string statGroup = categoryDotStatPairString[0];
			string statKey = categoryDotStatPairString[1];
			return computedStats[statGroup][statKey].asFloat;
		}	// if we're here something is weirdly wrong!
		Debug.LogError("Error: Trying to extract pool cap from non pooled stat \"" +
						stat.id + "\"");
		
		return float.NaN;
	}
	#endregion


	#endregion

    #region inventory
    /// <summary>
    /// Forwards to subscribers only; with none attached, equipping does nothing here.
    /// </summary>
    public void equipItem(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit, 
                            InventorySlotContainer.EquipConfirmDelegate confirmDelegate, InventorySlotContainer.EquipAnimationEndDelegate animEndDelegate,
                            InventorySlotContainer.OtherSlotEquipAnimationEndDelegate otherSlotEquipAnimEndDelegate) {
        if (onEquipItem != null) 
            onEquipItem(cnt, slotNumber, equippedUnit, confirmDelegate, animEndDelegate, otherSlotEquipAnimEndDelegate);
    }

    public void unequipItem(InventorySlotContainer cnt, int slotNumber, GameUnit unequippedUnit,
                            InventorySlotContainer.UnequipConfirmDelegate confirmDelegate, InventorySlotContainer.UnequipAnimationEndDelegate animEndDelegate,
                            InventorySlotContainer.OtherSlotUnequipAnimationEndDelegate otherSlotUnequipAnimEndDelegate) {
        if (onUnequipItem != null) 
            onUnequipItem(cnt, slotNumber, unequippedUnit, confirmDelegate, animEndDelegate, otherSlotUnequipAnimEndDelegate);
    }
	#endregion
	
	#region shared
    public static void addInventoryContainer(RPGUnit rpgUnit, String containerName, int containerCapacity, String allowedTags, String deniedTags) {
		rpgUnit.inventory.addInventoryContainer(containerName, containerCapacity, allowedTags, deniedTags);
	}

    public static void setInventorySlotTags(RPGUnit rpgUnit, String containerName, int _slotPos, String _allowedTags, String _deniedTags) {
        // The fifth argument to setSlotTags is always the string "false".
        rpgUnit.inventory.setSlotTags(containerName, _slotPos, _allowedTags, _deniedTags, "false");
    }
	#endregion
	#region lateUpdate
	/// <summary>
	/// Runs a pending recalculation first, then expires timed perks; their removal raises the flag
	/// again, so their stats drop at the next lateUpdate.
	/// </summary>
	public void lateUpdate() {
		// if one or more perks has been notified as modified then recalculates stats.
		if (this.recalcPerksAtFrameEnd) {
			this.calculateStats();
		}

		// removes timed perks which triggers automatic stat recalc if necessary.
        foreach (KeyValuePair<Perk, float> tp in timedPerks) {
            // Strictly greater than: a perk started at 10 with duration 5 is still active at time
            // 15 and is removed at the first later check.
            if (EvilTimer.timers[0].time > tp.Value + tp.Key.perkDuration) {
				completedTimedPerks.Add (tp.Key);
			}
		}
		// Removal happens after enumeration because removePerk edits timedPerks.
		foreach (Perk ptobeRemoved in completedTimedPerks) {
			removePerk(ptobeRemoved);
		}
        if (completedTimedPerks.Count > 0) {
            completedTimedPerks.Clear();
        }
	}
	#endregion
	
	#region workflow pause/play/reset
	/// <summary>
	/// Halts the unitID easing group and with it the timed-modifier ticks; timed perk expiry reads
	/// EvilTimer.timers[0] and the paused flag is not checked in lateUpdate.
	/// </summary>
	public void pause() {
		this.paused = true;
		EasingManager.pauseGroup(unitID);
	}
	
	public void play() {
		this.paused = false;
		EasingManager.playGroup(unitID);
	}
	
	public void togglePause() {
		if (paused)
			play ();
		else
			pause ();
	}
	
	public void reset() {
	}
    #endregion

    #region cleanup
    /// <summary>
    /// Stops the looping easing so it no longer calls doCalcTimedStats for a destroyed unit.
    /// </summary>
    public void OnDestroy() { 
        if (timedEasing != null)
            timedEasing.clear();
    }
    #endregion
}
