  /*
   * Turns defeated units and loot presets into spawned items. Resource amounts are derived per
   * tier, randomised and split into coin or cookie denominations. Equipment names that carry a
   * "#level" suffix yield a post-spawn callback that rolls prefixes, suffixes and traits onto the
   * item's stats. rollAndDropLoot asks a Lua drop preset for item names or spawns one named item,
   * and spawnSpecificItem strips the magic suffix, spawns, offsets and launches the unit, and
   * assigns an owner. Display helpers build localised names, stat lines and perk lines from the
   * Info and Fixed fields the affix code writes, while LootTable, LootTableElement and Loot form a
   * separate two-stage roll system built lazily in static dictionaries.
   */
  using UnityEngine;
  using System.Collections.Generic;
  using System;

  public class LootSystem
  {

    /// <summary>
    /// Summed with the current difficulty's lootWeightModifier in getcalculatedLootWeights.
    /// Positive totals push weight toward higher rarity and negative totals toward lower, so an
    /// added entry shifts every later roll until it is removed.
    /// </summary>
    public static List<float> externalLootWeightModifiers = new List<float> ();
    private static Dictionary<string, int> avm;
    private static Dictionary<string, int> avn;
    private static Dictionary<string, int> avo;

    /// <summary>
    /// Per-pawn resource amount at tier 1; each higher tier multiplies it by the matching recursive
    /// increment in resourceAtTierPerPawn.
    /// </summary>
    private static float coinDropBase = 10;
    private static float cookieDropBase = 1;
    private static float coinDropRecursiveIncrement = 2;
    /// <summary>
    /// Cookies grow more slowly than coins: tier 3 gives 1 × 1.5 × 1.5 = 2.25 cookies per pawn,
    /// against 10 × 2 × 2 = 40 coins.
    /// </summary>
    private static float cookieDropRecursiveIncrement = 1.5f;

    /// <summary>
    /// rollResource scales each drop by a uniform random factor in [0.8, 1.2], that is ±20 percent.
    /// </summary>
    private static float relativeErrorInResourceDrop = 0.2f;

    /// <summary>
    /// Read only by resourceAtTierPerMinuteOfPawnKilling to turn a per-pawn amount into a
    /// per-minute rate.
    /// </summary>
    private static float predictedPawnsPerMinute = 6;

    /// <summary>
    /// Largest denomination; getResourcesToDrop starts splitting amounts here and steps down by
    /// alternating factors of 5 and 2.
    /// </summary>
    private static int maxCoinSize = 500000;
    private static int maxCookieSize = 5000;
    /// <summary>
    /// Sell price is the item's shopPrice times the configured percentage, rounded with
    /// Mathf.RoundToInt, so 130 × 0.25 = 32.5 becomes the even 32.
    /// </summary>
    public static int itemSellPrice(GameUnitConnector guc) {

      return Mathf.RoundToInt(GameOptions.Self.sellItemMoneyPercentage*guc["Fixed"]["shopPrice"].asInt);
    }

    //method that returns the preset loot weight redistribution table depending on internal/external weight modifiers
    //weight table is an array of 5 floats, one per rarity level
    public static float[] getcalculatedLootWeights(float[] defaultWeights)
    {
      // Difficulty sets the base shift; the loop below adds every external modifier to it.
      float totalLootWeightModifier = GameDifficulty.currentDifficulty.lootWeightModifier;

      for (int i=0; i<externalLootWeightModifiers.Count; i++)
      {
        totalLootWeightModifier += externalLootWeightModifiers[i];
      }

      // A zero total returns the caller's own array rather than a new one, so changes to the
      // result also change the defaults.
      if (totalLootWeightModifier == 0) {
        return defaultWeights;

      } else {
        // Only indexes 0 to 4 are filled below, so defaultWeights needs at least five entries; any
        // further entries stay 0 in the new array.
        float[] newWeights = new float[defaultWeights.Length];

        if (totalLootWeightModifier > 0) {

          // Clamped to 0..1, each tier keeps (1 − m) of its own weight and gains m of the tier
          // below. With defaults [50, 30, 15, 4, 1] and m = 0.2 the result is [40, 34, 18, 6.2,
          // 1.6]; the total falls from 100 to 99.8 because the 0.2 shifted out of tier 4 goes
          // nowhere.
          totalLootWeightModifier = Mathf.Clamp01(totalLootWeightModifier);

          newWeights[0] = defaultWeights[0]*(1f-totalLootWeightModifier);
          newWeights[1] = defaultWeights[1]*(1f-totalLootWeightModifier) + defaultWeights[0]*totalLootWeightModifier;
          newWeights[2] = defaultWeights[2]*(1f-totalLootWeightModifier) + defaultWeights[1]*totalLootWeightModifier;
          newWeights[3] = defaultWeights[3]*(1f-totalLootWeightModifier) + defaultWeights[2]*totalLootWeightModifier;
          newWeights[4] = defaultWeights[4]*(1f-totalLootWeightModifier) + defaultWeights[3]*totalLootWeightModifier;
        } else {
          // Negative totals mirror the shift: the sign is dropped, then each tier gains m of the
          // tier above, so at m = 1 all weight moves one rarity lower.
          totalLootWeightModifier = -totalLootWeightModifier;
          totalLootWeightModifier = Mathf.Clamp01(totalLootWeightModifier);

          newWeights[4] = defaultWeights[4]*(1f-totalLootWeightModifier);
          newWeights[3] = defaultWeights[3]*(1f-totalLootWeightModifier) + defaultWeights[4]*totalLootWeightModifier;
          newWeights[2] = defaultWeights[2]*(1f-totalLootWeightModifier) + defaultWeights[3]*totalLootWeightModifier;
          newWeights[1] = defaultWeights[1]*(1f-totalLootWeightModifier) + defaultWeights[2]*totalLootWeightModifier;
          newWeights[0] = defaultWeights[0]*(1f-totalLootWeightModifier) + defaultWeights[1]*totalLootWeightModifier;
        }

        return newWeights;
      }
    }

    // Collects all the character controllers's Resource Drop stat and returns their mean as a fraction
    // Finally clamps the value to zero or above so we don`t invert resources

    public static float totalResourceDropModifier {
      // resourceDrop is stored as a percentage: stats 100 and 120 average to 110 and come back as
      // 1.1. The result is floored at 0 so a negative average cannot make drops negative.
      get {
        float total = 0;
        int count = 0;
        foreach (GamePlayManager.PlayerEntity p in GamePlayManager.Self.playingPlayers) {
          float drop = (float)p.playerController.connector ["StatsTier0"] ["resourceDrop"].asFloat;
          total += drop;
          count++;
        }
        return Mathf.Max (0,(total / (float)count) * 0.01f);
      }
    }

    // Adds each character controller's Experience Gain offset to a base of 1
    // Finally clamps the value to zero or above so we don`t invert experience
    public static float totalExperienceGainModifier
    {
      // Each player adds only the part of its multiplier above or below 1: stats 1.2 and 0.9 give
      // 1 + 0.2 − 0.1 = 1.1, floored at 0.
      get {
        float total = 1.0f;
        foreach (GamePlayManager.PlayerEntity p in GamePlayManager.Self.playingPlayers) {
          float experienceGainModifier = (float)p.playerController.connector ["StatsTier0"] ["experienceGainModifier"].asFloat;

          total += experienceGainModifier - 1.0f;
        }
        return Mathf.Max (0,total);
      }
    }

    /// <summary>
    /// Returns pickup names such as "coin50" to spawn; multiplier is the pawn-equivalent count
    /// (logged as PawnEq) that scales the per-pawn amount.
    /// </summary>
    public static List<string> rollResource(int currentTier, ResourceType resource,float multiplier=1.0f) {
        // When enabled, each roll appends play time, resource kind and multiplier to
        // ResourcesLog.log before the amount is computed.
        if (GameOptions.Self.logDroppedResources) {
            string resType = "Coins";
            if (resource==ResourceType.DogCookies) {
                resType = "Cookies";
            }
            UtilityMethods.logToFile(BelsalorGameplay.Self.addPartialPlayTime().ToString()+" "+resType+ " PawnEq:"+multiplier+"\n","ResourcesLog.log");
        }

      //Collect the abstract amount of resource to be dropped
      float drop = 0f;
      // Base amount for one pawn at this tier, before randomness and player modifiers.
      drop = resourceAtTierPerPawn (currentTier, resource);

      //Add some uncertainty to the drop
      float percentDrop = multiplier*UnityEngine.Random.Range(1-relativeErrorInResourceDrop,1+relativeErrorInResourceDrop)*LootSystem.totalResourceDropModifier;

      // Example: tier 3 coins give 40; with multiplier 1, a random factor of 1.0 and a drop
      // modifier of 1.1, the rounded 44 splits into "coin10" four times and "coin1" four times.
      return LootSystem.getResourcesToDrop(Mathf.RoundToInt(drop*percentDrop),resource);
    }
    /// <summary>
    /// Multiplies the base by the increment once per tier above 1, so tier 1 and lower return the
    /// base unchanged, and tier 4 coins give 10 × 2³ = 80.
    /// </summary>
    public static float resourceAtTierPerPawn(int tier, ResourceType resType) {
      float drop = 0f;
      float dropIncrement = 0f;
      if (resType==ResourceType.Coin) {
        drop = coinDropBase;
        dropIncrement = coinDropRecursiveIncrement;
      } else {
        drop = cookieDropBase;
        dropIncrement = cookieDropRecursiveIncrement;
      }

      for (int i = 1; i < tier; i++) {
        drop *= dropIncrement;
      }
      return drop;
    }


    /// <summary>
    /// Per-pawn amount times six predicted pawns per minute: tier 3 coins give 40 × 6 = 240.
    /// </summary>
    public static float resourceAtTierPerMinuteOfPawnKilling(int tier, ResourceType resType) {
      return resourceAtTierPerPawn(tier,resType)*predictedPawnsPerMinute;
    }


    /// <summary>
    /// Greedy split into the denominations 500000, 100000, 50000, 10000, 5000, 1000, 500, 100, 50,
    /// 10, 5 and 1 for coins (cookies start at 5000), each pass of the loop taking one ÷5 step and
    /// one ÷2 step. For example, 1234 coins become coin1000 once, coin100 twice, coin10 three times
    /// and coin1 four times.
    /// </summary>
    private static List<string> getResourcesToDrop (int amount, ResourceType resource) {
      List<string> resToDrop = new List<string> ();

      int maxResource = 0;
      string name = string.Empty;

      if (resource==ResourceType.Coin)
      {
        maxResource = maxCoinSize;
        // Item names are this prefix followed by the denomination, e.g. "coin500" or "dogCookie5".
        name = "coin";
      }
      else
      {
        maxResource = maxCookieSize;
        name = "dogCookie";
      }

      // After the step that uses denomination 1 the remainder modulo 1 is 0, which ends the loop.
      while (amount != 0) {

        //Number of items of the current denomination
        int numItems = Mathf.FloorToInt ((float)amount / (float)maxResource);

        for (int i = 0; i < numItems; i++) {
          resToDrop.Add (name+maxResource.ToString());
        }

        amount = amount % maxResource;
        // Alternating ÷5 and ÷2 gives the 1, 5, 10 pattern at each power of ten.
        maxResource /= 5;

        numItems = Mathf.FloorToInt ((float)amount / (float)maxResource);

        for (int i = 0; i < numItems; i++) {
          resToDrop.Add (name+maxResource.ToString());
        }

        amount = amount % maxResource;
        maxResource /= 2;
      }

      return resToDrop;
    }

    /// <summary>
    /// Splits a loot name such as "sword#2" into the spawnable name "sword", written back through
    /// ref, and magic level 2; a name without "#" returns null and is left untouched. The returned
    /// callback runs on the spawned unit and rolls affixes from the current prefix, suffix and
    /// trait lists.
    /// </summary>
    public static SceneManager.PostSpawnGameUnitSetup magicEquipmentSetupExtraction(ref string lootName) {

      string[] parameters = lootName.Split (new string[] {"#"}, StringSplitOptions.None);

      if (parameters.Length == 1) {
        return null;
      } else {

        lootName = parameters [0];
        // int.Parse throws on a non-numeric level, so presets must emit "name#number".
        int magicLevel = int.Parse (parameters [1]);

        // Level 1 adds one affix, level 2 two and level 3 three; 0, 4 and any other level only
        // record the magic level.
        switch (magicLevel) {
        case 1:

          return (GameUnit spawnedGu) => {

            // Prefix and suffix lists are keyed by slot. For the "item" slot, trait lists are
            // keyed by "itemSAME" or "itemOPPOSITE" from the unit's actionHitTags, and any other
            // tag leaves the key as plain "item".
            string validSlot = spawnedGu.rpgUnit.objectStats["Info"]["Slot"].asString;
            string itemActionHitTag = validSlot;
            if (itemActionHitTag == "item") {
              switch(spawnedGu["Fixed"]["actionHitTags"].asString) {
              case "SAME":
                itemActionHitTag += "SAME";
                break;
              case "OPPOSITE":
                itemActionHitTag += "OPPOSITE";
                break;
              }
            }

            //Select A Random Set For Current Tier
            EvilWRandom<AffixModifier>[] availableAffixesList = new EvilWRandom<AffixModifier>[]
              {BelsalorGameplay.currentPrefixesList[validSlot],BelsalorGameplay.currentSuffixesList[validSlot],BelsalorGameplay.currentTraitsList[itemActionHitTag]};

            // Chooses which list supplies the single affix, weighting each list by its total
            // weight; traits count at one tenth, so a trait list with the same sum as the prefix
            // list is picked a tenth as often.
            EvilWRandom<int> rollTypeOfAffix = new EvilWRandom<int> ();
            rollTypeOfAffix.addElement (0, BelsalorGameplay.currentPrefixesList[validSlot].getSum (), false);//Prefixes
            rollTypeOfAffix.addElement (1, BelsalorGameplay.currentSuffixesList[validSlot].getSum (), false);//Suffixes
            rollTypeOfAffix.addElement (2, BelsalorGameplay.currentTraitsList[itemActionHitTag].getSum () * 0.1f, false);//Traits

            //Add random element to spawning gu
            addAffixToEquipment (availableAffixesList [rollTypeOfAffix.extractElement ()].extractElement (), spawnedGu.rpgUnit);

            //Apply modifications to magic level and rpg unit
            affixApplicationTermination (magicLevel, spawnedGu.rpgUnit);
          };

        case 2:

          return (GameUnit spawnedGu) => {
                        string validSlot = spawnedGu.rpgUnit.objectStats["Info"]["Slot"].asString;
                        string itemActionHitTag = validSlot;
                        if (itemActionHitTag == "item") {
                            switch (spawnedGu["Fixed"]["actionHitTags"].asString) {
                            case "SAME":
                                itemActionHitTag += "SAME";
                                break;
                            case "OPPOSITE":
                                itemActionHitTag += "OPPOSITE";
                                break;
                            }
                        }

                        //Select A Random Set For Current Tier
                        EvilWRandom<AffixModifier>[] availableAffixesList = new EvilWRandom<AffixModifier>[]
              {BelsalorGameplay.currentPrefixesList[validSlot],BelsalorGameplay.currentSuffixesList[validSlot],BelsalorGameplay.currentTraitsList[itemActionHitTag]};

                        EvilWRandom<int> rollTypeOfAffix = new EvilWRandom<int>();
                        rollTypeOfAffix.addElement(0, BelsalorGameplay.currentPrefixesList[validSlot].getSum(), false);//Prefixes
                        rollTypeOfAffix.addElement(1, BelsalorGameplay.currentSuffixesList[validSlot].getSum(), false);//Suffixes
                        // Here the rolled type is the one left out, and the trait sum counts ten
                        // times, so prefix plus suffix is the likeliest outcome when the sums are
                        // comparable.
                        rollTypeOfAffix.addElement(2, BelsalorGameplay.currentTraitsList[itemActionHitTag].getSum()*10f, false);//Traits
                        int typeOfAffixBlocked = rollTypeOfAffix.extractElement();

                        // Applies one affix from each of the two lists that were not blocked, in
                        // prefix, suffix, trait order.
                        for (int i = 0; i < 3; i++)
                        {
                            if (i == typeOfAffixBlocked)
                            {
                                continue;
                            }
                            addAffixToEquipment(availableAffixesList[i].extractElement(), spawnedGu.rpgUnit);
                        }
                        //Apply modifications to magic level and rpg unit
                        affixApplicationTermination(magicLevel, spawnedGu.rpgUnit);
                    };

        case 3:

          // Level 3 draws one entry from each of the three lists in a fixed order, with no type
          // roll.
          return (GameUnit spawnedGu) => {

            string validSlot = spawnedGu.rpgUnit.objectStats["Info"]["Slot"].asString;
            string itemActionHitTag = validSlot;
            if (itemActionHitTag == "item") {
              switch(spawnedGu["Fixed"]["actionHitTags"].asString) {
              case "SAME":
                itemActionHitTag += "SAME";
                break;
              case "OPPOSITE":
                itemActionHitTag += "OPPOSITE";
                break;
              }
            }

            //Add all the random elements to this item
            addAffixToEquipment (BelsalorGameplay.currentPrefixesList[validSlot].extractElement (), spawnedGu.rpgUnit);
            addAffixToEquipment (BelsalorGameplay.currentSuffixesList[validSlot].extractElement (), spawnedGu.rpgUnit);
            addAffixToEquipment (BelsalorGameplay.currentTraitsList[itemActionHitTag].extractElement (), spawnedGu.rpgUnit);

            //Apply modifications to magic level and rpg unit
            affixApplicationTermination (magicLevel, spawnedGu.rpgUnit);
          };

        default:
          // Passes noAffixesApplied = true, so only magicLevel is flagged as overriding its
          // default before perks are recalculated.
          return (GameUnit spawnedGu) => {
            //Just apply modifications to magic level and rpg unit (superior item)
            affixApplicationTermination (magicLevel, spawnedGu.rpgUnit, true);
          };
        }
      }
    }


    /// <summary>
    /// Reapplies saved affix names to a loaded item. A non-empty name is reused only if it is in
    /// allAffixModifiers, allows the item's slot and exists at the saved tier (a trait must also
    /// allow the actionHitTags); otherwise the matching sysReplacer entry is applied in its place.
    /// </summary>
    public static void rebuildAffixesOnLoadedRpgUnit(RPGUnit equipmentRpgUnit, int tier, int magicLevel, string prefix, string suffix, string trait) {

      //Rebuild affix relationships for save items

      if (!String.IsNullOrEmpty (prefix)) {

        if (GameUnitCategorizer.allAffixModifiers.ContainsKey (prefix) && GameUnitCategorizer.allAffixModifiers [prefix].allowsSlot (equipmentRpgUnit.objectStats ["Info"] ["Slot"].asString) && GameUnitCategorizer.allAffixModifiers [prefix].existsAtTier (tier)) {
          addAffixToEquipment (GameUnitCategorizer.allAffixModifiers [prefix], equipmentRpgUnit);
        } else {
          addAffixToEquipment (GameUnitCategorizer.allAffixModifiers ["sysReplacerPrefix"], equipmentRpgUnit);
        }

      }
      if (!String.IsNullOrEmpty (suffix)) {

        if (GameUnitCategorizer.allAffixModifiers.ContainsKey (suffix) && GameUnitCategorizer.allAffixModifiers [suffix].allowsSlot (equipmentRpgUnit.objectStats ["Info"] ["Slot"].asString) && GameUnitCategorizer.allAffixModifiers [suffix].existsAtTier (tier)) {
          addAffixToEquipment (GameUnitCategorizer.allAffixModifiers [suffix], equipmentRpgUnit);
        } else {
          addAffixToEquipment (GameUnitCategorizer.allAffixModifiers ["sysReplacerSuffix"], equipmentRpgUnit);
        }
      }

      if (!String.IsNullOrEmpty (trait)) {

        if (GameUnitCategorizer.allAffixModifiers.ContainsKey (trait) && GameUnitCategorizer.allAffixModifiers [trait].allowsSlot (equipmentRpgUnit.objectStats ["Info"] ["Slot"].asString) && GameUnitCategorizer.allAffixModifiers [trait].allowsActionHitTag (equipmentRpgUnit.objectStats ["Fixed"] ["actionHitTags"].asString) && GameUnitCategorizer.allAffixModifiers [trait].existsAtTier (tier)) {
          addAffixToEquipment (GameUnitCategorizer.allAffixModifiers [trait], equipmentRpgUnit);
        } else {
          addAffixToEquipment (GameUnitCategorizer.allAffixModifiers ["sysReplacerTrait"], equipmentRpgUnit);
        }
      }

      //Apply modifications to magic level and rpg unit
      affixApplicationTermination (magicLevel, equipmentRpgUnit);
    }
    /// <summary>
    /// Final step after the affixes: stores magicLevel, flags the rewritten Info and Fixed fields
    /// as overriding their defaults, then has the unit recalculate its perks. With noAffixesApplied
    /// set, only magicLevel is flagged.
    /// </summary>
    private static void affixApplicationTermination (int magicLevel, RPGUnit equipmentRpgUnit, bool noAffixesApplied = false) {
      equipmentRpgUnit.objectStats ["Fixed"] ["magicLevel"].asInt = magicLevel;
      equipmentRpgUnit.objectStats ["Fixed"] ["magicLevel"].overwriteDefault = true;
      if (!noAffixesApplied) {
        equipmentRpgUnit.objectStats["Info"]["Name"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Fixed"]["perks"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Info"]["Stats"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Info"]["Perks"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Info"]["Prefix"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Info"]["Suffix"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Info"]["Trait"].overwriteDefault = true;
        equipmentRpgUnit.objectStats["Fixed"]["shopPrice"].overwriteDefault = true;
      }
      equipmentRpgUnit.recalcPerks (true);
    }
    private static void addAffixToEquipment(AffixModifier rolledAffix, RPGUnit equipmentRpgUnit) {
      // The item's own Tier picks the tiered perk: affix "fire" on a tier 3 item becomes perk
      // "fire3".
      string tier = equipmentRpgUnit.objectStats ["Fixed"] ["Tier"].asInt.ToString ();
      string tieredAffixModifierName = rolledAffix.name + tier;

      equipmentRpgUnit.objectStats ["Fixed"] ["perks"].asString += "," + tieredAffixModifierName;

      switch (rolledAffix.type) {
      case AffixModifier.AffixTypes.Prefix:
        // Info keeps the untiered name; getCompositeItemStats appends the tier again when it looks
        // up stats.
        equipmentRpgUnit.objectStats ["Info"] ["Prefix"].asString = rolledAffix.name;
        break;
      case AffixModifier.AffixTypes.Suffix:
        equipmentRpgUnit.objectStats ["Info"] ["Suffix"].asString = rolledAffix.name;
        break;
      case AffixModifier.AffixTypes.Trait:
        // A trait's tiered perk may carry its own onHitPerks, which are merged into the item's
        // list, adding a comma only when the list already has entries.
        string perkSuffices = PerkFactory.getPerkInfoString (tieredAffixModifierName, "Special", "onHitPerks");
        if (!String.IsNullOrEmpty (perkSuffices)) {
          if (String.IsNullOrEmpty (equipmentRpgUnit.objectStats ["Fixed"] ["onHitPerks"].asString)) {
            equipmentRpgUnit.objectStats ["Fixed"] ["onHitPerks"].asString = perkSuffices;
          } else {
            equipmentRpgUnit.objectStats ["Fixed"] ["onHitPerks"].asString += "," + perkSuffices;
          }
          equipmentRpgUnit.objectStats ["Fixed"] ["onHitPerks"].overwriteDefault = true;
        }
        equipmentRpgUnit.objectStats ["Info"] ["Trait"].asString = rolledAffix.name;
        break;
      }
      // Price grows by the tiered perk's shopPrice, so itemSellPrice reflects the added affixes.
      equipmentRpgUnit.objectStats["Fixed"]["shopPrice"].asFloat += PerkFactory.getPerkInfoFloat (tieredAffixModifierName, "Fixed", "shopPrice");
    }

    /// <summary>
    /// Japanese joins the localised prefix, suffix and base name with no spaces, in that order.
    /// Every other language builds "Prefix Name Suffix" with single spaces and skips empty parts.
    /// </summary>
    public static string getCompositeItemName (GameUnitConnector guc) {
      string compositeItemName = string.Empty;

      if (CatalogManager.currentLanguage=="Japanese") {
        if (!String.IsNullOrEmpty(guc["Info"]["Prefix"].asString))
        {
          compositeItemName +=  CatalogManager.Self["PREFIX_"+guc["Info"]["Prefix"].asString];
        }
        if (!String.IsNullOrEmpty(guc["Info"]["Suffix"].asString))
        {
          compositeItemName +=  CatalogManager.Self["SUFFIX_"+guc["Info"]["Suffix"].asString];
        }
        compositeItemName += CatalogManager.Self[guc["Info"]["Name"].asString];
      } else {

        //Build top of string
        if (!String.IsNullOrEmpty(guc["Info"]["Prefix"].asString))
        {
          compositeItemName += CatalogManager.Self["PREFIX_"+guc["Info"]["Prefix"].asString]+" ";
        }

        //Build name of the item
        compositeItemName += CatalogManager.Self[guc["Info"]["Name"].asString];

        //Build bottom half with suffix
        if (!String.IsNullOrEmpty(guc["Info"]["Suffix"].asString))
        {
          compositeItemName += " "+CatalogManager.Self["SUFFIX_"+guc["Info"]["Suffix"].asString];
        }
      }

      return compositeItemName;
    }

    /// <summary>
    /// Builds a colour-tagged list of "label value" pairs split into two lines. Base stats from
    /// Info.Stats are white, prefix and suffix stats read from their tiered perks are yellow, and
    /// values are green. Entries are comma-separated "key#value" strings, and the first empty entry
    /// ends the list.
    /// </summary>
    public static string getCompositeItemStats(GameUnitConnector guc) {
      int tier = guc["Fixed"]["Tier"].asInt;
      string tierString = tier.ToString ();
      string itemStringText = string.Empty;




      bool lineBreakPending = true; // whether the line break is still to be added
      string[] normalArray = guc["Info"]["Stats"].asString.Split(new string[]{","},StringSplitOptions.None);
      string magicArray = string.Empty;
      if (!String.IsNullOrEmpty (guc ["Info"] ["Prefix"].asString)) {
        magicArray += PerkFactory.getPerkInfoString (guc["Info"]["Prefix"].asString+tierString,"Info", "Stats");
      }
      if (!String.IsNullOrEmpty (guc ["Info"] ["Suffix"].asString)) {
        if (!String.IsNullOrEmpty (magicArray)) {
          magicArray += ",";
        }
        magicArray += PerkFactory.getPerkInfoString (guc["Info"]["Suffix"].asString+tierString,"Info", "Stats");
      }

      // With no prefix or suffix, magicArray is empty and Split yields one empty entry; that entry
      // stops the loop but still counts toward the midpoint below.
      string[] holderArray = magicArray.Split(new string[]{","},StringSplitOptions.None);
      for (int i=0; i<normalArray.Length+holderArray.Length; i++) {
        string[] assignArray;
        string subColor;
        int realNum = i;

        if (realNum < normalArray.Length) {
          assignArray = normalArray;
          subColor = "FFFFFF";
        } else {
          assignArray = holderArray;
          subColor = "FFF449";
          realNum -= normalArray.Length;
        }

        if (String.IsNullOrEmpty(assignArray[realNum])) {
          break;
        }

        // The break goes before the entry at half the total count, rounded up. Three base and two
        // magic stats give 5, so it precedes index 3; three base stats and no magic give 4
        // (counting the empty entry), so it precedes index 2.
        if (i >= Mathf.CeilToInt((normalArray.Length + holderArray.Length) * 0.5f) && lineBreakPending) {
          itemStringText += "\n";
          lineBreakPending = false;
        }
        string[] parseStat = assignArray[realNum].Split (new string[] { "#" }, StringSplitOptions.None);
        // The part before "#" is localised as a label and the part after it is shown as is, so
        // every entry needs a "#".
        itemStringText += "[" + subColor + "]" + CatalogManager.Self[parseStat[0]] + "[-] " + "[A0DF41]" + parseStat[1] + "[-]   ";

      }

      return itemStringText;
    }

    /// <summary>
    /// Perks are listed upper-case in one colour block; an entry split on "#" is looked up by its
    /// second field if it has one, otherwise by itself, and the first empty entry ends the list. A
    /// trait, if present, follows in its own colour from catalog key "TRAIT_" plus its name.
    /// </summary>
    public static string getCompositeItemPerks(GameUnitConnector guc) {
      string itemPerkText = "[F29C73]";
      string[] perkArray = guc["Info"]["Perks"].asString.Split(new string[]{","},StringSplitOptions.None);
      for (int i = 0; i < perkArray.Length; i++) {

        if (String.IsNullOrEmpty(perkArray[i])) {
          break;
        } else {
          string perkKey = string.Empty;
          string[] parseStat = perkArray[i].Split (new string[] { "#" }, StringSplitOptions.None);
          if (parseStat.Length > 1) {
            perkKey = parseStat[1];
          } else {
            perkKey = parseStat[0];
          }
          itemPerkText += CatalogManager.Self[perkKey].ToUpper() + "   ";
        }
      }
      itemPerkText += "[-]";

      if (!String.IsNullOrEmpty (guc ["Info"] ["Trait"].asString)) {
        itemPerkText += "[F26522]" + CatalogManager.Self [ "TRAIT_" + guc ["Info"] ["Trait"].asString].ToUpper() + "[-]";
      }

      return itemPerkText;
    }

    public static Color getRarityColor(GameUnitConnector guc) {
      // magicLevel indexes rarityColors directly, so the array needs an entry for every magic
      // level in use.
      return GameOptions.Self.rarityColors[guc["Fixed"]["magicLevel"].asInt];
    }

    /// <summary>
    /// Fixed names for magic levels 0 to 4; any other value falls back to Gray.
    /// </summary>
    public static string getRarityColorName(GameUnitConnector guc) {
      switch (guc["Fixed"]["magicLevel"].asInt)
      {
        case 0:
          return "Gray";
        case 1:
          return "Green";
        case 2:
          return "Blue";
        case 3:
          return "Purple";
        case 4:
          return "Orange";
        default:
          return "Gray";

      }
    }

    /// <summary>
    /// Returns names without spawning: null for an empty key, an empty list when no Lua function
    /// "dropPreset_" plus the key exists, otherwise the preset's roll with no forced magic level
    /// (-1).
    /// </summary>
    public static List<string> rollLootNames(string lootHashOrItem, string zoneTags="", int rollTier = 1) {
      if (String.IsNullOrEmpty(lootHashOrItem)) {
        return null;
      }
      List<string> rolledLoots = new List<string>();

      if (LuaManager.checkIfFunctionExists("dropPreset_"+lootHashOrItem)) {
        rolledLoots = DropPreset.rollPreset(lootHashOrItem,rollTier,zoneTags,-1);
      }
      return rolledLoots;
    }

    /// <summary>
    /// Convenience overload that reads the drop category, tier and position from the unit's
    /// connector and takes zone tags from the active level's signatureTagset.
    /// </summary>
    public static List<GameUnit> rollAndDropLoot(GameUnitConnector connector, CharacterController spawnedNpcOwner = null, int forceMagicLevel=-1) {
      return rollAndDropLoot(connector["Fixed"]["dropLootCategory"].asString, connector.transform.position, spawnedNpcOwner,
        BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset,connector["Fixed"]["Tier"].asInt,forceMagicLevel);
    }

    /// <summary>
    /// When a Lua drop preset exists for the key, each rolled name is spawned; otherwise the key
    /// itself is spawned as one item name. Empty names from a preset are logged and skipped, and
    /// failed spawns are left out of the returned list.
    /// </summary>
    public static List<GameUnit> rollAndDropLoot(string lootHashOrItem, Vector3 origin, CharacterController spawnedNpcOwner, string zoneTags="", int rollTier = 1, int forceMagicLevel=-1) {
      if (String.IsNullOrEmpty(lootHashOrItem)) {
        return null;
      }
      List<GameUnit> droppedGus = new List<GameUnit> ();

      if (LuaManager.checkIfFunctionExists("dropPreset_"+lootHashOrItem)) {
        List<string> rolledLoots = DropPreset.rollPreset(lootHashOrItem,rollTier,zoneTags,forceMagicLevel);
        foreach (string item in rolledLoots) {
          if (String.IsNullOrEmpty(item)) {
            Debug.LogError("OBJ NULL IN rollAndDropLoot");
            continue;
          }
          // Spreading is requested only when the preset yields more than one name, and
          // spawnSpecificItem applies it only to character units.
          GameUnit gu = spawnSpecificItem(item, origin, spawnedNpcOwner, rolledLoots.Count>1);
          if (gu != null) droppedGus.Add(gu);
        }
      } else {
        GameUnit gu = spawnSpecificItem(lootHashOrItem, origin, spawnedNpcOwner, false);
        if (gu != null) droppedGus.Add(gu);
      }
      // Each equipment log line records play time, source key, rarity and unit ID.
      if (GameOptions.Self.logDroppedEquipment) {
        for (int i = 0; i < droppedGus.Count; i++) {
          if (droppedGus[i].isTagged("Equipment")) {
            UtilityMethods.logToFile(BelsalorGameplay.Self.addPartialPlayTime().ToString()+" "+lootHashOrItem+" "+droppedGus[i].connector["Fixed"]["rarity"].asFloat.ToString()+" "+droppedGus[i].gameUnitID+"\n","EquipmentLog.log");
          }
        }
      }
      return droppedGus;
    }

    private static GameUnit spawnSpecificItem(string itemName, Vector3 spawnPoint, CharacterController spawnedNpcOwner, bool distributeSpawnInArea) {
      // Must run before spawning: it strips the "#level" suffix so AddGameUnit receives the bare
      // name, and its callback is passed along to roll affixes after the unit exists.
      SceneManager.PostSpawnGameUnitSetup postSetup = LootSystem.magicEquipmentSetupExtraction (ref itemName);

      //Actually spawn the game unit
      GameUnit gu = SceneManager.Self.AddGameUnit (itemName, spawnPoint, Quaternion.identity, postSetup, true);
      if (gu == null) {
        Debug.LogError("Loot Not Found: "+itemName);
        return null;
      }
      //Check if we can spawn the object with a vertical offset to visually fit it on the ground
      ObjectController objCtrl = gu.gameObject.GetComponent<ObjectController>();
      // The unit is lowered by its spawnHook's local position or, failing that, by the money
      // component's vertical hook; units with neither are not moved.
      Vector3 physicalOffset = Vector3.zero;
      if (objCtrl!=null && objCtrl.spawnHook!=null) {
        physicalOffset = objCtrl.spawnHook.localPosition;
      } else {
        MoneyBehaviour moneyComponent = gu.gameObject.GetComponent<MoneyBehaviour>();
        if (moneyComponent!=null) {
          physicalOffset = new Vector3(0,moneyComponent.verticalSpawnHook,0);
        }
      }
      gu.gameObject.transform.position -= physicalOffset;

      //Give some physical impulse to items falling from enemies so they will pop out
      //only add this physics if the object is an item and not a character
      if (gu.gameObject.GetComponent<CharacterPrefab>() == null) {
        // Non-character units need a Rigidbody here. It is made non-kinematic and given an instant
        // velocity, horizontal from getPointInsideThorus2D(1.5, 3.5) and 2 to 3 upward.
        Rigidbody rb = gu.gameObject.GetComponent<Rigidbody>();
        rb.isKinematic = false;
        Vector2 dir = UtilityMethods.getPointInsideThorus2D(1.5f,3.5f);
        rb.AddForce(dir.x,UnityEngine.Random.Range(2F, 3F),dir.y, ForceMode.VelocityChange);
        //Rigidbodies that cannot rotate around the Z axis will be ignored
        if ((rb.constraints & RigidbodyConstraints.FreezeRotationZ)==0) {
          rb.AddTorque(0F, 0F, UnityEngine.Random.Range(-3F, 3F), ForceMode.VelocityChange);
        }
      } //else if is spawned character distribute it around the spawn point
      else if (distributeSpawnInArea) {
        gu.gameObject.transform.position = CameraController.getValidSpawnPoint (spawnPoint, 3f, 1f, 30);
      }

      // Every spawned unit, item or character, has its AI resumed only after placement and forces
      // are set.
      gu.connector.resumeAi();

      //Add Character controller owned by npc spawner
      if (spawnedNpcOwner != null) {
        CharacterPrefab cp = gu.gameObject.GetComponent<CharacterPrefab> ();
        if (cp != null) {
          // Spawned characters are tagged as on the owner's side ("SAME") and linked to the owner;
          // those owned by a player get aggroResetTime 3 and aggroRange 4.
          DamageDealer.friendOrFoeTagSet (spawnedNpcOwner.connector.gameUnit, gu, "SAME", null);
          cp.owner = spawnedNpcOwner;
          if (spawnedNpcOwner.characterType == CharacterController.CharacterType.Player) {
            gu.rpgUnit.objectStats ["Fixed"] ["aggroResetTime"].asFloat = 3; 
            gu.rpgUnit.objectStats ["Fixed"] ["aggroRange"].asFloat = 4;
          }
        }
      }
      return gu;
    }
  }
//LOOT

  public class LootTable {

    /// <summary>
    /// Maps a table name to its elements; it is created by the first addElement, so it is null
    /// until then.
    /// </summary>
    private static Dictionary<string, List<LootTableElement>> lootTable;

    /// <summary>
    /// Copies the current table names into a new array.
    /// </summary>
    public static string[] getLootTables() {
      string[] keys = new string[lootTable.Count];
      lootTable.Keys.CopyTo(keys,0);
      return keys;
    }

    /// <summary>
    /// Adding under an existing name appends another independently rolled element rather than
    /// replacing one.
    /// </summary>
    public static void addElement(string name, int numRolls, float weight, string loot) {
      if (lootTable==null) {
        lootTable = new Dictionary<string, List<LootTableElement>> ();
      }
      if (!lootTable.ContainsKey(name)) {
        lootTable[name] = new List<LootTableElement>();
      }
      lootTable[name].Add(new LootTableElement() {
        numRolls = numRolls,weight = weight,loot=loot
      });
    }


    /// <summary>
    /// Null when no table is loaded or the name is unknown; otherwise each element's results are
    /// concatenated in insertion order, possibly empty. modifier is added to every element's
    /// percentage chance.
    /// </summary>
    public static List<string> rollLoot(string name, float modifier = 0) {
      if (lootTable==null) {
        return null;
      }
      if (!lootTable.ContainsKey(name)) {
        return null;
      }
      List<string> returnLoot = new List<string> ();
      foreach (LootTableElement element in lootTable[name]) {
        string[] rolls = element.rollLoot(modifier);
        returnLoot.AddRange(rolls);
      }
      return returnLoot;
    }

    /// <summary>
    /// Same null and key checks as rollLoot, without rolling.
    /// </summary>
    public static bool checkIfTableExists(string name) {
      if (lootTable==null) {
        return false;
      }
      if (!lootTable.ContainsKey(name)) {
        return false;
      }
      return true;
    }
  }

  /// <summary>
  /// One line of a loot table: numRolls independent chances of weight percent each, and every
  /// success draws one name from the Loot table named by loot.
  /// </summary>
  public class LootTableElement {
    public int numRolls;
    public float weight;
    public string loot; 

    public string[] rollLoot(float modifier = 0) {
      int numSuccess = 0;
      for (int i = 0; i < numRolls; i++) {
        float dice = UnityEngine.Random.Range(0f,100f);
        // With weight 25 and modifier 5, each roll succeeds when the dice lands at or below 30; a
        // total of 100 or more always succeeds, and a total below 0 never does.
        if (dice <= weight+modifier) {
          numSuccess++;
        }
      }
      string[] returnLoot = new string[numSuccess];
      for (int i = 0; i < numSuccess; i++) {
        // A missing Loot table yields an empty-string entry here rather than failing.
        returnLoot[i] = Loot.rollLoot(loot);
      }
      return returnLoot;
    }
  }

  public class Loot {

    /// <summary>
    /// Maps a table name to its weighted item pool; like LootTable, it is created on the first
    /// addElement.
    /// </summary>
    private static Dictionary<string, EvilWRandom<string>> lootItems;

    /// <summary>
    /// Repeated calls with the same table extend one pool, each item carrying its own weight.
    /// </summary>
    public static void addElement(string table, float weight, string item) {
      if (lootItems==null) {
        lootItems = new Dictionary<string, EvilWRandom<string>> ();
      }
      if (!lootItems.ContainsKey(table)) {
        lootItems[table] = new EvilWRandom<string>();
      }
      lootItems[table].addElement(item,weight,false);
    }

    /// <summary>
    /// Empty string when nothing is registered under the table, otherwise one item extracted from
    /// its pool.
    /// </summary>
    public static string rollLoot(string table) {
      if (lootItems==null) {
        return string.Empty;
      }
      if (!lootItems.ContainsKey(table)) {
        return string.Empty;
      }
      return lootItems[table].extractElement();
    }

    /// <summary>
    /// Console helper that prints how often each item came up over the given number of test rolls,
    /// as counted by testRandom.
    /// </summary>
    public static void ConsoleCheckLoot(string name, int rolls) {
      if (!lootItems.ContainsKey(name)) {
        Console.log("No Loot for "+name);
        return;
      }
      Console.title("Rolls for: "+name);
      Dictionary<string,int> tempDic = lootItems[name].testRandom(rolls);
      foreach(var item in tempDic)
      {
        string resultName = item.Key;
        int resultValue = item.Value;

        Console.log(resultName+": "+resultValue);
      }
    }

    /// <summary>
    /// Prints every registered loot table name.
    /// </summary>
    public static void ConsoleListLoot() {
      foreach (string str in lootItems.Keys) {
        Console.log(str);
      }
    }
  }
//DOORS - here down

  public class ActiveDoor{
    public RoomTreeNode targetRoom = null;
    public DoorMetadata doorToCreate = null;
    public bool doorToMainCourse = false;
  }

  /// <summary>
  /// Door data for a room; typeOfDoor is a bit set of DoorType values that the three helpers below
  /// test, set and clear.
  /// </summary>
  public class DoorMetadata {
    public RoomMetadata room;
    public int index;
    public bool active;
    public uint typeOfDoor = 3u;
    public Vector3 position;
    public Vector3 direction;
    public DoorDirection directionSymbolic;

    /// <summary>
    /// Returns the opposite direction, so up pairs with down and left with right; values outside
    /// these four return up.
    /// </summary>
    public DoorDirection getMatchingDirection() {
      switch (directionSymbolic) {
        case DoorDirection.up:
          return DoorDirection.down;
        case DoorDirection.down:
          return DoorDirection.up;
        case DoorDirection.left:
          return DoorDirection.right;
        case DoorDirection.right:
          return DoorDirection.left;
      }
      return DoorDirection.up;
    }

    public bool isOfType(DoorType _typeOfDoor) {
      // True when any bit of the given type is set, so a combined DoorType value matches a door
      // that has only one of its bits.
      return (typeOfDoor & (uint)_typeOfDoor) != 0;
    }
    public void setTypeOfDoor(DoorType _typeOfDoor) {
      // Sets the type's bits without clearing the others; resetTypeOfDoor below clears only that
      // type's bits.
      typeOfDoor = typeOfDoor | (uint)_typeOfDoor;
    }
    public void resetTypeOfDoor(DoorType _typeOfDoor) {
      typeOfDoor = typeOfDoor & (~(uint)_typeOfDoor);
    }

  }

  /// <summary>
  /// Indexes doors under every DoorType value plus a flat list; addDoor and removeDoor update both,
  /// so a door with several type bits sits in several lists.
  /// </summary>
  public class DoorMetadataList {
    public Dictionary<DoorType,List<DoorMetadata>> availableDoors;
    public List<DoorMetadata> allDoors;

    public DoorMetadataList() {
      availableDoors = new Dictionary<DoorType, List<DoorMetadata>>();
      allDoors = new List<DoorMetadata>();
      // Every enum value gets a list up front, so haveDoorFor and getRandomFor always find the
      // key.
      foreach (DoorType type in Enum.GetValues(typeof(DoorType))) {
        availableDoors[type] = new List<DoorMetadata>();
      }
    }
    public bool haveDoorFor(DoorType typeOfDoor) {
      return availableDoors[typeOfDoor].Count>0;
    }
    /// <summary>
    /// The door's type is read when it is added; changing typeOfDoor later does not move it between
    /// lists, and removeDoor clears only the lists matching its type at that time.
    /// </summary>
    public void addDoor(DoorMetadata door) {

      foreach (DoorType type in Enum.GetValues(typeof(DoorType))) {
        if (door.isOfType(type)) {
          availableDoors[type].Add(door);
        }
      }
      allDoors.Add(door);

    }
    //select a random door of a type, weighted by its direction against the preferred one
    public DoorMetadata getRandomFor(DoorType typeOfDoor, Vector3 preferredDir,int preferredCoef=0) {
      EvilWRandom<DoorMetadata> w = new EvilWRandom<DoorMetadata>();
      foreach(DoorMetadata d in availableDoors[typeOfDoor]) {
        // For unit vectors coef is 4 only when exactly aligned, 3 for dot products in [0, 1) and 2
        // for negative ones. The weight is 1 + (coef XOR preferredCoef): with 0, aligned, side and
        // opposite doors weigh 5, 4 and 3; with 7 they weigh 4, 5 and 6, favouring doors that face
        // away.
        int coef = Mathf.FloorToInt(Vector3.Dot(d.direction,preferredDir)+3);
        w.addElement(d,1+(coef^preferredCoef),false);
      }
      return w.extractElement();
    }
    
    /// <summary>
    /// Removes the door from every list matching its current type bits and from allDoors.
    /// </summary>
    public void removeDoor(DoorMetadata door) {
      foreach (DoorType type in Enum.GetValues(typeof(DoorType))) {
        if (door.isOfType(type)) {
          availableDoors[type].Remove(door);
        }
      }
      allDoors.Remove(door);
    }
  }
//NPCS
  public class GUSpawnMetadata {

    public enum SpawnType {
      Single,
      Pack
    };

    /// <summary>
    /// Defaults to a single unit; Pack is the only other choice.
    /// </summary>
    public SpawnType spawnType = SpawnType.Single;
    public MasterTag masterTag;
    public Vector3 position;
    public float rotation;
    public int tierModifier;
    public bool forceSpawn;
    public bool boss;
    public float spawnPercentage;
  }
