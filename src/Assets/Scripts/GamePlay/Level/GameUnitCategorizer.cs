/*
 * Keeps a tag-indexed catalogue of game units and builds the loot and spawn rolls that draw from
 * it. register parses each unit's comma-separated tags into a GUMetadata and files it in a
 * per-tier GUSet, which indexes by tag and also feeds a randomizer weighted by rarity.
 * getSetByTier filters a tier's set by tags in AND or OR mode and caches the result under a key
 * built from mode, tier and tag string. DropPreset collects RollData entries, added through static
 * helpers while a Lua function named after the preset runs, and rollMe walks them in order,
 * appending unit ids, resource results or pack spawns to one list. Registering affixes parses slot
 * and tier lists into AffixModifier objects kept by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Holds one unit's id, its parsed tag set, and the rarity, tier and cost given at registration.
/// </summary>
public class GUMetadata
{
	public string id;
	public HashSet<string> tags;
	public float rarity;
	public int tier;
	public int cost;

	public GUMetadata(string id, string tags, float rarity, int tier, int cost)
	{
		this.id = id;
		this.tags = new HashSet<string>();
		this.rarity = rarity;
		this.tier = tier;
		this.cost = cost;
		// Tags are trimmed, so "npc, boss" stores "npc" and "boss"; a repeated tag is kept once by
		// the HashSet.
		foreach (string tag in tags.Split(','))
		{
			string strippedTag = tag.Trim();
			this.tags.Add(strippedTag);
		}
	}

}
/// <summary>
/// Keeps every element twice: under each of its tags in GUByTag for filtering, and in the
/// randomizer for random picks and listing.
/// </summary>
public class GUSet
{
	public Dictionary<string, List<GUMetadata>> GUByTag;
	public EvilWRandom<GUMetadata> randomizer;
	public GUSet()
	{
		GUByTag = new Dictionary<string, List<GUMetadata>>();
		randomizer = new EvilWRandom<GUMetadata>();
	}

	/// <summary>
	/// Chains to the empty constructor so both containers exist before elements are added; the
	/// input list is only read, never stored.
	/// </summary>
	public GUSet(List<GUMetadata> data) : this()
	{
		foreach (GUMetadata element in data)
		{
			addElement(element);
		}
	}

	public void dumpSet()
	{
		foreach (KeyValuePair<string, List<GUMetadata>> pair in this.GUByTag)
		{
			Debug.Log("* " + pair.Key);
			foreach (GUMetadata element in pair.Value)
			{
				Debug.Log("-- " + element.id);
			}
		}
	}
	public List<GUMetadata> getElements()
	{
		return randomizer.getElementsList();
	}

	/// <summary>
	/// An element with three tags is listed under all three keys, while the randomizer gets it
	/// once, with rarity as its weight.
	/// </summary>
	public void addElement(GUMetadata element)
	{
		foreach (string tag in element.tags)
		{
			if (!GUByTag.ContainsKey(tag))
			{
				GUByTag[tag] = new List<GUMetadata>();
			}
			GUByTag[tag].Add(element);
		}
		randomizer.addElement(element, element.rarity, false);
	}

	public GUMetadata extractRandomElement()
	{
		return randomizer.extractElement();
	}

	public GUMetadata[] extractAllElements()
	{
		return randomizer.extractAllElements().ToArray();
	}

	/// <summary>
	/// Intersection: starts from the elements under the first tag and keeps, for each further tag,
	/// only those that also carry it. A first tag absent from GUByTag, or an empty array, leaves
	/// the result empty. Tag strings are compared exactly, without trimming.
	/// </summary>
	protected GUSet getAndTags(string[] tags)
	{
		List<GUMetadata> resultList = new List<GUMetadata>();
		if (tags.Length > 0 && GUByTag.ContainsKey(tags[0]))
		{
			resultList = GUByTag[tags[0]];
		}
		for (int currTagIdx = 1; currTagIdx < tags.Length; currTagIdx++)
		{
			List<GUMetadata> temp = new List<GUMetadata>();
			foreach (GUMetadata md in resultList)
			{
				if (md.tags.Contains(tags[currTagIdx]))
				{
					temp.Add(md);
				}
			}
			resultList = temp;
		}
		// The result is a fresh set built from copies of the references, so filtering never
		// changes this set's lists.
		GUSet retSet = new GUSet(resultList);
		return retSet;
	}

	/// <summary>
	/// Union over the given tags in first-seen order; the HashSet stops an element carrying two
	/// requested tags from being added twice, and unknown tags are skipped.
	/// </summary>
	protected GUSet getOrTags(string[] tags)
	{
		HashSet<GUMetadata> localHashSet = new HashSet<GUMetadata>();
		List<GUMetadata> resultList = new List<GUMetadata>();
		for (int tagIndex = 0; tagIndex < tags.Length; tagIndex++)
		{
			if (!GUByTag.ContainsKey(tags[tagIndex]))
			{
				continue;
			}
			List<GUMetadata> localList = GUByTag[tags[tagIndex]];
			foreach (GUMetadata md in localList)
			{
				if (!localHashSet.Contains(md))
				{
					resultList.Add(md);
					localHashSet.Add(md);
				}
			}
		}
		GUSet retSet = new GUSet(resultList);
		return retSet;
	}

	protected GUSet getOrTags(string tagString)
	{
		string[] seppTags = tagString.Split(',');
		return getOrTags(seppTags);
	}

	/// <summary>
	/// Pieces from Split are not trimmed, so "a,b" matches tags a and b but "a, b" looks for " b"
	/// and finds nothing.
	/// </summary>
	protected GUSet getAndTags(string tagString)
	{
		string[] seppTags = tagString.Split(',');
		return getAndTags(seppTags);
	}

	/// <summary>
	/// Any mode other than OR or AND yields an empty set rather than an error.
	/// </summary>
	public GUSet getByTags(string tagString, setsExtractMode mode)
	{
		switch (mode)
		{
			case setsExtractMode.OR:
				return getOrTags(tagString);
			case setsExtractMode.AND:
				return getAndTags(tagString);
			default:
				return new GUSet();
		}
	}

	/// <summary>
	/// Adds each element of the other set through addElement, so the same element merged twice
	/// appears twice in both the tag lists and the randomizer.
	/// </summary>
	public void merge(GUSet set)
	{
		foreach (GUMetadata md in set.randomizer.getElementsList())
		{
			this.addElement(md);
		}
	}

	/// <summary>
	/// A cutoff of zero or below is ignored; otherwise the randomizer gets a narrow window of
	/// 0.00001 on each side of the value.
	/// </summary>
	public void setCutoff(float cutoff)
	{
		if (cutoff > 0)
		{
			this.randomizer.setCutoff(cutoff - 0.00001f, cutoff + 0.00001f);
		}
	} 
}

/// <summary>
/// Static registry shared by all callers: per-tier unit sets, a cache of filtered sets, the list of
/// seen tags and pack presets, unit ids per tag, and affixes by name.
/// </summary>
public class GameUnitCategorizer
{
	public static Dictionary<int, GUSet> setsByTier;
	public static Dictionary<string, GUSet> setsCache;
	public static List<string> linearTags;
	public static List<string> linearPackPresets = new List<string>();
	public static Dictionary<string, List<string>> listByTags = new Dictionary<string, List<string>>();
    public static Dictionary<string, AffixModifier> allAffixModifiers = new Dictionary<string, AffixModifier>();

    /// <summary>
    /// Returns the master tag of the first array entry that matches exactly, so { "doorOpener",
    /// "npc" } gives doorMechanism; with no match the unit counts as throwable.
    /// </summary>
    public static MasterTag getMasterTag(string[] tags)
	{
		for (int tagIndex = 0; tagIndex < tags.Length; ++tagIndex)
		{
			if (tags[tagIndex] == "npc")
			{
				return MasterTag.npc;
			}
			else if (tags[tagIndex] == "equipment" || tags[tagIndex] == "uniqueEquipment")
			{
				return MasterTag.equipment;
			}
			else if (tags[tagIndex] == "doorOpener")
			{
				return MasterTag.doorMechanism;
			}
		}
		return MasterTag.throwable;
	}

	/// <summary>
	/// Works on the raw string with substring tests in a fixed priority, so "doorOpener,npc" gives
	/// npc, and any tag containing "npc" also counts. "uniqueEquipment" needs its own test because
	/// Contains is case-sensitive and its capital E does not match "equipment".
	/// </summary>
	public static MasterTag getMasterTag(string tags)
	{
		if (tags.Contains("npc"))
		{
			return MasterTag.npc;
		}
		else if (tags.Contains("equipment") || tags.Contains("uniqueEquipment"))
		{
			return MasterTag.equipment;
		}
		else if (tags.Contains("doorOpener"))
		{
			return MasterTag.doorMechanism;
		}
		return MasterTag.throwable;
	}

	/// <summary>
	/// setsByTier and linearTags are created together on first use. Sets already cached by
	/// getSetByTier are not refreshed, so units should be registered before the first lookup of
	/// their tier and tags.
	/// </summary>
	public static void register(string id, string tags, float rarity, int tier, int cost)
	{
		if(setsByTier == null)
		{
			setsByTier = new Dictionary<int, GUSet>();
            linearTags = new List<string>();
        }
		GUMetadata md = new GUMetadata(id, tags, rarity, tier, cost);
		// Tags are trimmed here to match GUMetadata; linearTags keeps each tag once in first-seen
		// order, while listByTags gets the id again if the same unit is registered twice.
		foreach (string tag in tags.Split(','))
		{
			if (!linearTags.Contains(tag.Trim()))
			{
				linearTags.Add(tag.Trim());
			}

			if (!listByTags.ContainsKey(tag.Trim()))
			{
				listByTags.Add(tag.Trim(), new List<string>());
			}
			listByTags[tag.Trim()].Add(id);
		}
		// Tiers are created on demand, so only tiers that received at least one unit exist in
		// setsByTier.
		if (!setsByTier.ContainsKey(tier))
		{
			setsByTier[tier] = new GUSet();
		}
		setsByTier[tier].addElement(md);
    }

    /// <summary>
    /// Dictionary.Add throws on a second affix with the same name.
    /// </summary>
    public static void registerAffix(string _name, string _type, float _rarity, string _allowedSlots, string _tierList, string _actionHitTags)
    {
        allAffixModifiers.Add(_name, new AffixModifier(_name,_type, _rarity, _allowedSlots, _tierList, _actionHitTags));
    }


	/// <summary>
	/// Example key: AND mode, tier 2, tags "weapon,fire" gives "_AND_2_weapon,fire"; the same tags
	/// in another order get a separate entry. A missing tier yields and caches an empty set.
	/// </summary>
	public static GUSet getSetByTier(int tier, string tags, setsExtractMode mode)
	{
		if (setsByTier == null)
		{
			setsByTier = new Dictionary<int, GUSet>();
		}
		string setCacheName = "_" + mode.ToString() + "_" + tier + "_" + tags;
		// isCached must run before the write below because it is what creates setsCache when it is
		// still null.
		if(isCached(setCacheName))
		{
			return getCache(setCacheName);
		}
		GUSet toCache;
		if (setsByTier.ContainsKey(tier))
			toCache = setsByTier[tier].getByTags(tags, mode);
		else
			toCache = new GUSet();

		setsCache[setCacheName] = toCache;
		return toCache;
	}

	public static GUSet getSetByTier(int tier, string[] tags, setsExtractMode mode)
	{
		return getSetByTier(tier,String.Join(",",tags),mode);
	}

	public static void saveCache(GUSet setToCache, string name)
	{
		if(setsCache == null)
		{
			setsCache = new Dictionary<string, GUSet>();
        }
		setsCache[name] = setToCache;
	}

	public static GUSet getCache(string name)
	{
		if(setsCache == null)
		{
			setsCache = new Dictionary<string, GUSet>();
		}
		return setsCache[name];
	}

	public static bool isCached(string name)
	{
		if (setsCache == null)
		{
			setsCache = new Dictionary<string, GUSet>();
		}
		return setsCache.ContainsKey(name);
	}
}

public class AffixModifier
{
    public string name;
    public AffixTypes type;
    public float rarity;
    public string[] allowedSlots;
    public string allowedActionHitTags; // this is for actions
    public int[] tierList;

    /// <summary>
    /// Enum.Parse throws unless _type is exactly Prefix, Suffix or Trait; slot and tier lists are
    /// split on commas with empty entries kept and nothing trimmed.
    /// </summary>
    public AffixModifier(string _name, string _type, float _rarity, string _allowedSlots, string _tierList, string _actionHitTags)
    {
        name = _name;
        type = (AffixTypes)Enum.Parse(typeof(AffixTypes), _type);
        rarity = _rarity;
        allowedSlots = _allowedSlots.Split(new string[] { "," }, StringSplitOptions.None);
        allowedActionHitTags = _actionHitTags;
        // "1,2,3" gives tierList { 1, 2, 3 }; an empty string or a trailing comma leaves an empty
        // entry, which int.Parse rejects with an exception.
        string[] tierNumbers = _tierList.Split(new string[] { "," }, StringSplitOptions.None);
        tierList = new int[tierNumbers.Length];
        for (int i = 0; i < tierNumbers.Length; i++)
        {
            tierList[i] = (int.Parse(tierNumbers[i]));
        }
    }

    public bool existsAtTier(int tier)
    {
        for (int i = 0; i < tierList.Length; i++)
        {
            if (tierList[i] == tier)
                return true;
        }
        return false;
    }

    public bool allowsSlot(string slot)
    {
        for (int i = 0; i < allowedSlots.Length; i++)
        {
            if (allowedSlots[i] == slot)
                return true;
        }
        return false;
    }

    /// <summary>
    /// With allowedActionHitTags set to SAME or OPPOSITE, the hit tags must contain that word as a
    /// substring; any other setting accepts every hit.
    /// </summary>
    public bool allowsActionHitTag(string hitTags)
    {
        switch(allowedActionHitTags)
        {
            case "SAME":
                if (hitTags.Contains("SAME"))
                    return true;
                return false;
            case "OPPOSITE":
                if (hitTags.Contains("OPPOSITE"))
                    return true;
                return false;
            default: return true;
        }
        
    }

public enum AffixTypes { Prefix, Suffix, Trait }
}

/// <summary>
/// Built per named preset and cached in the static presets table; each RollData in rollsArchive is
/// rolled in insertion order when the preset is rolled.
/// </summary>
public class DropPreset
{
    public enum RollType {tags,resource,pack };
    public enum MergeMode { AND, OR, REPLACE };
    
    /// <summary>
    /// Splits a comma list of pack element names, trimming each, and keeps the original string as
    /// setComposition.
    /// </summary>
    public class GUPack
    {
        public string setComposition;
        public List<string> setElement;
        public GUPack(string pack)
        {
            setElement = new List<string>();
            foreach (string s in pack.Split(','))
            {
                setElement.Add(s.Trim());
            }
            setComposition = pack;
        }
    }

    /// <summary>
    /// One roll rule: resource multipliers, a tag query with its count randomizer and merge mode,
    /// or weighted pack variants. rollType defaults to tags, the first enum value, which is what
    /// addToPreset relies on since it never sets it.
    /// </summary>
    public class RollData{
        public MasterTag masterTag;        
        public RollType rollType;
        public float coinsDrop;
        public string taglist;
        public EvilWRandom<int> randomizer;
        public MergeMode mode;
        public string cachePreset;
        public int tierModifier;
        public bool extraPlayer;
        /// <summary>
        /// -1 means no special tier; addToPreset sets it to 0, and rollDrop then rolls at tier 0
        /// without magic level or tier modifier.
        /// </summary>
        public int specialTier = -1;
        public string rarityCutoff = "world";
        public EvilWRandom<GUPack[]> packsToRoll = new EvilWRandom<GUPack[]>();
        public float cookiesDrop;
        public RollData() { }

        /// <summary>
        /// Builds a new dictionary of rarity tables on every access, mapping preset names to
        /// weighted magic levels 0 to 4. Boss, champion and world weights go through
        /// LootSystem.getcalculatedLootWeights first, while shop and bigshop use fixed weights, and
        /// common to unique always yield one fixed level.
        /// </summary>
        public static Dictionary<string,EvilWRandom<int>> cutoffPresetTable
        {
            get{
                Dictionary<string,EvilWRandom<int>> result = new Dictionary<string, EvilWRandom<int>>();
                EvilWRandom<int> bossTable = new EvilWRandom<int>();
                float[] calcWeights = LootSystem.getcalculatedLootWeights(new float[] { 0, 250, 500, 200, 50 });
                bossTable.addElement(0, calcWeights[0], true);
                bossTable.addElement(1, calcWeights[1], true);
                bossTable.addElement(2, calcWeights[2], true);
                bossTable.addElement(3, calcWeights[3], true);
                bossTable.addElement(4, calcWeights[4], false);

                EvilWRandom<int> champtable = new EvilWRandom<int>();
                float[] calcWeightsChamp = LootSystem.getcalculatedLootWeights(new float[] { 400, 400, 150, 45, 5 });
                champtable.addElement(0,calcWeightsChamp[0],true);
                champtable.addElement(1,calcWeightsChamp[1],true);
                champtable.addElement(2,calcWeightsChamp[2],true);
                champtable.addElement(3,calcWeightsChamp[3],true);
                champtable.addElement(4,calcWeightsChamp[4],false);

                EvilWRandom<int> bonustable = new EvilWRandom<int>();
                float[] calcWeightsbonus = LootSystem.getcalculatedLootWeights(new float[] { 800, 150, 45, 4, 1 }); 
                bonustable.addElement(0, calcWeightsbonus[0], true);
                bonustable.addElement(1, calcWeightsbonus[1], true);
                bonustable.addElement(2, calcWeightsbonus[2], true);
                bonustable.addElement(3, calcWeightsbonus[3], true);
                bonustable.addElement(4, calcWeightsbonus[4], false);

                EvilWRandom<int> shoptable = new EvilWRandom<int>(); // prefab shop table, generic to become exact
                shoptable.addElement(0, 490, true);
                shoptable.addElement(1, 400, true);
                shoptable.addElement(2, 100, true);
                shoptable.addElement(3, 50, true);
                shoptable.addElement(4, 10, false);

                // Offers only levels 2 to 4, with raw weights 35, 60 and 5 out of 100.
                EvilWRandom<int> bigshoptable = new EvilWRandom<int>(); // prefab shop table, generic to become exact
                bigshoptable.addElement(2, 35, true);
                bigshoptable.addElement(3, 60, true);
                bigshoptable.addElement(4, 5, false);

                EvilWRandom<int> commontable = new EvilWRandom<int>();
                commontable.addElement(0, 1, false);

                EvilWRandom<int> uncommontable = new EvilWRandom<int>();
                uncommontable.addElement(1, 1, false);

                EvilWRandom<int> raretable = new EvilWRandom<int>();
                raretable.addElement(2, 1, false);

                EvilWRandom<int> epiccreatable = new EvilWRandom<int>();
                epiccreatable.addElement(3, 1, false);

                EvilWRandom<int> uniquecreatable = new EvilWRandom<int>();
                uniquecreatable.addElement(4, 1, false);

                result["boss"] = bossTable;
                result["champion"] = champtable;
                result["world"] = bonustable;
                result["shop"] = shoptable;
                result["bigshop"] = bigshoptable;
                result["common"] = commontable;
                result["uncommon"] = uncommontable;
                result["rare"] = raretable;
                result["epic"] = epiccreatable;
                result["unique"] = uniquecreatable;
 
                return result;
            }
        }

        
        /// <summary>
        /// An unknown preset name is logged and the field is overwritten with "world", so later
        /// rolls of this entry use the world table without logging again.
        /// </summary>
        public int getRarityMagicLevel()
        {
            if (!cutoffPresetTable.ContainsKey(rarityCutoff))
            {
                Debug.LogError("Unable to find rarity cutoff preset named "+rarityCutoff);
                rarityCutoff = "world";
            }
            return cutoffPresetTable[rarityCutoff].extractElement();
        }
        /// <summary>
        /// Stores and returns a key such as "weapon|forest|AND" in cachePreset; getHashForTier
        /// appends the tier, giving "weapon|forest|AND|3".
        /// </summary>
        public string createHash(string roomTags, DropPreset.MergeMode mode)
        {
            cachePreset = taglist + "|" + roomTags + "|" + mode.ToString();
            return cachePreset;
        }
        public string getHashForTier(int tier)
        {
            return cachePreset + "|" + tier;
        }

    }
    /// <summary>
    /// rollsArchive holds every rule in roll order; rollsCache finds pack rules by pack id so later
    /// addPack calls with the same id add variants to the existing entry.
    /// </summary>
    List<RollData> rollsArchive;
    Dictionary<string, RollData> rollsCache;

    string roomSpecificTags;
    string lootPresetName;

    static Dictionary<string, DropPreset> presets = new Dictionary<string, DropPreset>();
    public DropPreset()
    {
        rollsArchive = new List<RollData>();
        rollsCache = new Dictionary<string, RollData>();
        
    }

    // given a DropPreset, will roll on every added entry
    public static void addToPreset_Resource(DropPreset drop, float coinsMultiplier, float cookiesMultiplier)
    {
        // Resource entries hold only the two multipliers; rollResource skips either one that is
        // zero.
        RollData rd = new RollData();
        rd.rollType = RollType.resource;
        rd.coinsDrop = coinsMultiplier;
        rd.cookiesDrop = cookiesMultiplier;
        drop.rollsArchive.Add(rd);
    }

    // given a DropPreset, will roll on every added entry
    public static void addToPresetExtra_Resource(DropPreset drop,float coinsMultiplier, float cookiesMultiplier)
    {
        RollData rd = new RollData();
        rd.rollType = RollType.resource;
        rd.coinsDrop = coinsMultiplier;
        rd.cookiesDrop = cookiesMultiplier;
        rd.extraPlayer = true;
        drop.rollsArchive.Add(rd);
    }
    // given a DropPreset, will roll on every added entry
    public static void addToPresetExtra_Pack(DropPreset drop,string pkID, string p0Pack, string p1Pack, string p2Pack, string p3Pack, string p4Pack, string p5Pack, string p6Pack)
    {
        addPack(drop, pkID, p0Pack, p1Pack, p2Pack, p3Pack, p4Pack, p5Pack, p6Pack);
        // Marks the whole cached entry for this pack id as per extra player, including variants
        // added earlier under the same id.
        drop.rollsCache[pkID.Split('|')[0]].extraPlayer = true;
    }

    /// <summary>
    /// pkID takes the form "id|weight", so "goblins|3" adds a variant with weight 3 to pack goblins
    /// and a bare id uses weight 1. The preset name is recorded once in linearPackPresets.
    /// </summary>
    public static void addPack(DropPreset drop, string pkID, string p0Pack, string p1Pack, string p2Pack, string p3Pack, string p4Pack, string p5Pack, string p6Pack)
    {
        if(!GameUnitCategorizer.linearPackPresets.Contains(drop.lootPresetName))
        {
            GameUnitCategorizer.linearPackPresets.Add(drop.lootPresetName);
        }
        string[] splitted = pkID.Split('|');
        string packId = splitted[0];
        int weight = splitted.Length > 1 ? int.Parse(splitted[1]) : 1;
        RollData cachedData;
        bool isNew = true;
        if (drop.rollsCache.ContainsKey(packId))
        {
            cachedData = drop.rollsCache[packId];
            isNew = false;
        }
        else
        {
            cachedData = new RollData();
            drop.rollsCache[packId] = cachedData;
        }
        // Repeated calls reset the type and tier modifier of the shared entry, so the last call's
        // settings apply to all its variants.
        cachedData.rollType = RollType.pack;
        cachedData.tierModifier = 0;
        if (string.IsNullOrEmpty(p0Pack.Trim()))
        {
            Debug.Log("Invalid GUPack in droppreset");
        }
        // One entry per difficulty level 0 to 6; an empty slot reuses the previous one, so giving
        // only p0 and p3 makes 1 and 2 reuse p0 and 4 to 6 reuse p3. An empty p0 is only logged
        // and still becomes an entry.
        GUPack[] pack = new GUPack[7];
        pack[0] = new GUPack(p0Pack);
        pack[1] = string.IsNullOrEmpty(p1Pack) ? pack[0] : new GUPack(p1Pack);
        pack[2] = string.IsNullOrEmpty(p2Pack) ? pack[1] : new GUPack(p2Pack);
        pack[3] = string.IsNullOrEmpty(p3Pack) ? pack[2] : new GUPack(p3Pack);
        pack[4] = string.IsNullOrEmpty(p4Pack) ? pack[3] : new GUPack(p4Pack);
        pack[5] = string.IsNullOrEmpty(p5Pack) ? pack[4] : new GUPack(p5Pack);
        pack[6] = string.IsNullOrEmpty(p6Pack) ? pack[5] : new GUPack(p6Pack);
        cachedData.packsToRoll.addElement(pack, weight, false);
        // Only a new entry is archived, so each pack id rolls once per roll pass whatever number
        // of variants it holds.
        if(isNew)
        drop.rollsArchive.Add(cachedData);
   }
    // given a DropPreset, will roll on every added entry
    public static void addToPreset_Replace(DropPreset drop , string taglist, string rolls, string rCutoff)
    {
        drop.addToPreset(taglist, rolls, MergeMode.REPLACE, rCutoff, false);
    }
    // given a DropPreset, will roll on every added entry
    public static void addToPreset_And(DropPreset drop, string taglist, string rolls, string rCutoff)
    {
        drop.addToPreset(taglist, rolls, MergeMode.AND, rCutoff, false);
    }
    // given a DropPreset, will roll on every added entry
    public static void addToPreset_Or(DropPreset drop, string taglist, string rolls, string rCutoff)
    {
        drop.addToPreset(taglist, rolls, MergeMode.OR, rCutoff, false);
    }
    // given a DropPreset, will roll on every added entry
    public static void addToPresetExtra_Replace(DropPreset drop, string taglist, string rolls, string rCutoff)
    {
        drop.addToPreset(taglist, rolls, MergeMode.REPLACE, rCutoff,true);
    }
    // given a DropPreset, will roll on every added entry
    public static void addToPresetExtra_And(DropPreset drop, string taglist, string rolls, string rCutoff)
    {
        drop.addToPreset(taglist, rolls, MergeMode.AND, rCutoff,true);
    }
    // given a DropPreset, will roll on every added entry
    public static void addToPresetExtra_Or(DropPreset drop, string taglist, string rolls, string rCutoff)
    {
        drop.addToPreset(taglist, rolls, MergeMode.OR, rCutoff,true);
    }

    /// <summary>
    /// rolls lists "count,chance" pairs separated by '|', for example "1,70|2,30" rolls one element
    /// 70 times in 100 and two elements 30 times. Malformed pairs are logged and skipped, and
    /// int.Parse throws on non-numbers.
    /// </summary>
    public void addToPreset(string taglist, string rolls, MergeMode mode, string rCutoff, bool extraroll = false)
    {
        RollData rd = new RollData();
        rd.randomizer = new EvilWRandom<int>();
        string[] rList = rolls.Split('|');
        
        rd.tierModifier = 0;
        rd.rarityCutoff = rCutoff;
        rd.taglist = taglist;
        rd.masterTag = GameUnitCategorizer.getMasterTag(taglist);
        rd.mode = mode;
        rd.extraPlayer = extraroll;
        foreach (string s in rList)
        {
            string[] entry = s.Split(',');
            if (entry.Length != 2)
            {
                Debug.LogError("Error registering rolls on DropPresets. string: "+rolls+" for tags "+taglist);
            }
            else {
                int value = int.Parse(entry[0]);
                int chance = int.Parse(entry[1]);
                rd.randomizer.addElement(value, chance, false);
            }
        }
        // A total other than 100 is logged but the entry is still added with the weights as given.
        if (rd.randomizer.getSum() != 100)
        {
            Debug.LogError("DropPreset: sum of preset "+rolls+" for tags "+taglist+" is not 100 " );
        }
        // If matchOne finds the special tier tag in the untrimmed split taglist, the entry is
        // pinned to tier 0 instead of the rolled tier.
        if(taglist.Split(',').matchOne(GameOptions.Self.spawnSpecialTier))
        {
            rd.specialTier = 0;
        }
        rollsArchive.Add(rd);
    }

    /// <summary>
    /// Returns an empty string both for null and for a preset that already exists, so an empty
    /// result does not mean failure. The Lua function "dropPreset_" plus the name receives the new
    /// preset and is expected to fill it through the static add helpers; the preset is stored
    /// whatever it adds.
    /// </summary>
    public static string prepareDropPreset(string _lootPresetName)
    {
        if (_lootPresetName == null)
        {
            return string.Empty;
        }
        if (presets.ContainsKey(_lootPresetName))
            return string.Empty;

        Debug.Log("Preparing preset: "+_lootPresetName);

        DropPreset drop = new DropPreset();
        drop.lootPresetName = _lootPresetName;
        LuaManager.executeFunctionIfExists("dropPreset_" + drop.lootPresetName, new object[] { drop });


        presets[drop.lootPresetName] = drop;
        return drop.lootPresetName;
    }

    /// <summary>
    /// Extra-player entries roll once per player beyond the first: with three players they roll
    /// twice, and with one player not at all. Results from all entries are appended to one list in
    /// archive order.
    /// </summary>
    public List<string> rollMe(int tier, string roomTags, int forceMagicLevel = -1)
    {
        int players = BelsalorGameplay.Self.getPlayersNumber() - 1;
        List<string> finalResult = new List<string>();
        foreach (RollData rd in rollsArchive)
        {
            for (int i = 0, countMax = (rd.extraPlayer ? players : 1); i < countMax; i++)
            {
                switch (rd.rollType)
                {
                    case RollType.resource: rollResource(rd, tier, finalResult); break;
                    case RollType.tags: rollDrop(rd, tier, roomTags, finalResult, forceMagicLevel); break;
                    case RollType.pack: rollPack(rd, tier, finalResult); break;
                }
            }
        }
        return finalResult;
    }
    public void rollPack(RollData rd, int tier, List<string> listToFill)
    {
        List<string> packs = null;
        // Picks one variant array by weight, then the entry for the current difficulty level,
        // which must fall within 0 to 6.
        packs = rd.packsToRoll.extractElement()[BelsalorGameplay.getCurrentFullDifficultyLevel()].setElement;
        for(int i =0;i<packs.Count;i++)
        {
            try
            {
                // Each pack element is looked up as a tag with a leading underscore, so element
                // "goblin" needs units tagged "_goblin" at this tier; a failing lookup is logged
                // and only that element is skipped.
                string element = GameUnitCategorizer.getSetByTier(tier, "_" + packs[i], setsExtractMode.AND).randomizer.extractElement().id;
                listToFill.Add(element);
            } catch {
                Debug.LogError("Unable to find npc to spawn: " + packs[i]);
            }
        }

    }
    public void rollResource(RollData rd, int tier ,List<string> listToFill)
    {
        if (rd.coinsDrop != 0)
        {
            listToFill.AddRange(LootSystem.rollResource(tier,ResourceType.Coins,rd.coinsDrop));
        }
        if (rd.cookiesDrop != 0)
        {
            listToFill.AddRange(LootSystem.rollResource(tier, ResourceType.DogCookies, rd.cookiesDrop));
        }
    }
    /// <summary>
    /// Rolls how many elements to take, picks the tier and, for equipment, a magic level, then
    /// draws ids according to the merge mode. Equipment ids get a "#level" suffix, such as
    /// "sword#2".
    /// </summary>
    public void rollDrop(RollData rd, int tier,string roomTags, List<string> listToFill, int forceMagicLevel = -1)
    {

        int finaltier = tier;
        int elementsToRoll = rd.randomizer.extractElement();
        string magicLevelString = string.Empty;
        string taglist = rd.taglist;
        if (rd.specialTier != -1)
        {
            finaltier = rd.specialTier;
        }
        else
        {
            if (rd.masterTag == MasterTag.equipment)
            {
                // The preset table is rolled even when forceMagicLevel overrides the result.
                int rarityLevel = rd.getRarityMagicLevel();
                if (forceMagicLevel != -1)
                {
                    rarityLevel = forceMagicLevel;
                }
                // Level 4 draws from units tagged uniqueEquipment instead of equipment.
                if (rarityLevel == 4)
                {
                    taglist = taglist.Replace("equipment", "uniqueEquipment");
                }
                magicLevelString = "#" + rarityLevel;
            }
            finaltier += rd.tierModifier;
        }
        switch (rd.mode)
        {
            // REPLACE ignores room tags and draws only from units carrying every preset tag.
            case MergeMode.REPLACE:
                GUSet replaceSet = GameUnitCategorizer.getSetByTier(finaltier, taglist, setsExtractMode.AND);
                for (int i = 0; i < elementsToRoll; ++i)
                {
                    try
                    {
                        string element = replaceSet.extractRandomElement().id;
                        element += magicLevelString;
                        listToFill.Add(element);
                    }
                    catch {
                        Debug.LogError("Failed to roll REPLACE at TIER " + tier + " with TAGS " + taglist);
                    }
                }
                break;
            // OR draws each element from one of two pools, chosen in proportion to their
            // randomizer sums: with 30 and 70, about 30 draws in 100 come from the preset-tag
            // pool.
            case MergeMode.OR:
                GUSet tagSet = GameUnitCategorizer.getSetByTier(finaltier, taglist, setsExtractMode.AND);
                GUSet orSet = GameUnitCategorizer.getSetByTier(finaltier, roomTags, setsExtractMode.OR);
                float first = tagSet.randomizer.getSum();
                float second = orSet.randomizer.getSum();
                for (int i = 0; i < elementsToRoll; ++i)
                {
                    // If both sums are 0, Random.Range(0, 0) returns 0, which is not below 0, so
                    // the room pool is used.
                    if (UnityEngine.Random.Range(0, first+second) < first)
                    {
                        try
                        {
                            string element = tagSet.extractRandomElement().id;
                            element += magicLevelString;
                            listToFill.Add(element);
                        }
                        catch
                        {
                            Debug.LogError("Failed to roll UNION(result) at TIER " + tier + " with TAGS " + taglist);
                        }
                    }
                    else
                    {
                        try
                        {
                            string element = orSet.extractRandomElement().id;
                            element += magicLevelString;
                            listToFill.Add(element);
                        }
                        catch
                        {
                            Debug.LogError("Failed to roll UNION(room) at TIER " + tier + " with TAGS " + roomTags);
                        }
                    }
                }
                break;
            // AND first takes units matching any room tag, then keeps those carrying every preset
            // tag; this second filter is recomputed on every roll, not cached.
            case MergeMode.AND:
                GUSet baseSet = GameUnitCategorizer.getSetByTier(finaltier, roomTags, setsExtractMode.OR);
                GUSet andSet = baseSet.getByTags(taglist, setsExtractMode.AND);
                for (int i = 0; i < elementsToRoll; ++i)
                {
                    try
                    {
                        string element = andSet.extractRandomElement().id;
                        element += magicLevelString;
                        listToFill.Add(element);
                    }
                    catch
                    {
                        Debug.LogError("Failed to roll INTERSECT at TIER " + tier + " with MERGED TAGS " + taglist + " (+) " + roomTags);
                    }
                }
                break;

        }

    }
    /// <summary>
    /// An empty name yields an empty list; an unknown name is prepared on the spot before rolling.
    /// </summary>
    public static List<string> rollPreset(string name, int tier, string roomTags, int forceMagicLevel = -1)
    {
        if (name == string.Empty)
            return new List<string>();
        if (!presets.ContainsKey(name))
        {
            Debug.Log("Preset not present: " + name + " building runtime!");
            prepareDropPreset(name);
        }

        return presets[name].rollMe(tier, roomTags, forceMagicLevel);
    }
}
