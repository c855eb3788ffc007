/*
 * Decides what happens to a character when it is hit, eats something or stands in a damaging area.
 * hit and eatHealing turn an incoming amount and element into a mitigated health change, firing
 * events for UI and effects along the way. Both then pass the result to modifyHealth, which lets
 * onPreDeath handlers adjust a lethal amount before death is reported. Elements are folded into
 * damage types through a static map, and per-character stat groups (Eating, Contact, WalkOn,
 * StatsTier0) decide harm, absorption and armor. Area effects stay alive only while they are
 * re-registered each frame, and they are ticked in LateUpdate. init must run before most instance
 * methods, since they read the components it caches.
 */
using UnityEngine;
using System.Collections.Generic;
public class DamageReceiver : MonoBehaviour
{
    public enum DamageReceiverTypes
    {
        Character,
    }

    /// <summary>
    /// Liquid floor names, joined for outside use by getAllLiquidFloorsAsCsv; each one is also a
    /// key of elementToDamageTypeMap.
    /// </summary>
    public static string[] allLiquidFloors = { "water",
            "lava",
            "oil",
            "mud",
            "poison" };

    /// <summary>
    /// Elements that can be eaten; every entry is a key of elementToDamageTypeMap, and the first
    /// entry must exist for getAllEatTagsAsCsv.
    /// </summary>
    public static string[] allEatTags = { "plant",
            "mineral",
            "water",
            "fire",
            "air",
            "electronics",
            "meat",
            "japan",
            "slime",
            "science",
            "magic",
            "laser" };


    /// <summary>
    /// Folds elements into six damage types (true, physical, fire, ice, energy, poison), each of
    /// which maps to itself, so passing a type where an element is expected gives the same type
    /// back. The resulting type prefixes the Absorption and Armor stat names: for example, lava
    /// gives fire and reads fireAbsorption and fireArmor.
    /// </summary>
    public static Dictionary<string, string> elementToDamageTypeMap = new Dictionary<string, string>{ { "true", "true" },
            { "physical", "physical" },
            { "plant", "physical" },
            { "mineral", "physical" },
            { "air", "physical" },
            { "meat", "physical" },
            { "mud", "physical" },
            { "fire", "fire" },
            { "lava", "fire" }, 
            { "ice", "ice" },
            { "water", "ice" },
            { "energy", "energy" },
            { "magic", "energy" },
            { "laser", "energy" },
            { "japan", "energy" },
            { "science", "energy" },
            { "electronics", "energy" },
            { "poison", "poison" },
            { "slime", "poison" },
            { "oil", "poison" } };

    /// <summary>
    /// The sign depends on the caller: in hit, damage is positive and healing negative, while in
    /// eatHealing the hurt amount is negative and the heal positive.
    /// </summary>
    public delegate void OnHealthModifiedSuffered(int damage, CharacterController trueDealer);

    public event OnHealthModifiedSuffered onDamageBlink;
    public event OnHealthModifiedSuffered onHealingBlink;
    public event OnHealthModifiedSuffered onEatenStuff;
    /// <summary>
    /// Raised at the very start of hit, before the invulnerability and death checks, with the raw
    /// impact power.
    /// </summary>
    public event OnHealthModifiedSuffered onAnyHit;

    /// <summary>
    /// Lets handlers rewrite a lethal health change by ref before it is applied; with several
    /// handlers, each one sees the value left by the previous one.
    /// </summary>
    public delegate void OnPreDeath(ref int amount, CharacterController trueDealer);
    public event OnPreDeath onPreDeath;

    public delegate void OnSpecificEvent(CharacterController trueDealer);
    public event OnSpecificEvent onDodged;

    /// <summary>
    /// Raised from hit only when NoHitAnimation is unset, and from harmful eating; it carries the
    /// hit-stop time.
    /// </summary>
    public delegate void OnFullDamageEffect(int damage, float stopTimeInflicted, CharacterController trueDealer, bool isCriticalHit);

    public event OnFullDamageEffect onFullDamageEffect;

    /// <summary>
    /// Joins allEatTags with commas and no spaces, giving plant,mineral,water and so on; it indexes
    /// element 0, so the array must not be empty.
    /// </summary>
    public static string getAllEatTagsAsCsv()
    {
        string csv = allEatTags[0];
        for (int i = 1; i < allEatTags.Length; i++)
        {
            csv = csv + "," + allEatTags[i];
        }
        return csv;
    }

    /// <summary>
    /// Same join as getAllEatTagsAsCsv, applied to allLiquidFloors.
    /// </summary>
    public static string getAllLiquidFloorsAsCsv()
    {
        string csv = allLiquidFloors[0];
        for (int i = 1; i < allLiquidFloors.Length; i++)
        {
            csv = csv + "," + allLiquidFloors[i];
        }
        return csv;
    }

    public GameUnit gameUnit;

    public CharacterController characterController;
    public CharacterPrefab characterPrefab;

    /// <summary>
    /// Read live from CharacterPrefab, so init must have run first.
    /// </summary>
    public bool invulnerable
    {
        get
        {
            return characterPrefab.invulnerable;
        }
    }

    DamageReceiverTypes myType;

    /// <summary>
    /// Area effects touching this character; entries are found by areaName and dropped once a frame
    /// passes without re-registration.
    /// </summary>
    List<AreaDamage> areaDamages = new List<AreaDamage>();
    /// <summary>
    /// When set, every positive hit returns Avoided before any dodge, critical or armor step;
    /// healing still goes through.
    /// </summary>
    public bool avoidDamage;

    bool _externalDeny = false;
    /// <summary>
    /// Blocks hits, except scripted-dialog ones, when set directly or when the unit's Action
    /// DialogAllowed stat is true. The setter only changes the manual part, so assigning false does
    /// not lift the stat-driven deny.
    /// </summary>
    public bool externalDeny
    {
        get { return (_externalDeny || gameUnit["Action"]["DialogAllowed"].asBool); }
        set { _externalDeny = value; }
    }

    /// <summary>
    /// Attaches the component, records its type and caches the sibling components in one step; a
    /// bare AddComponent would skip init.
    /// </summary>
    public static DamageReceiver addDamageReceiver(GameObject go, DamageReceiverTypes type)
    {
        DamageReceiver dr = go.AddComponent<DamageReceiver>();
        dr.myType = type;
        dr.init();
        return dr;
    }

    /// <summary>
    /// Expects a CharacterController, a CharacterPrefab and a GameUnitConnector on the same
    /// GameObject; the gameUnit lookup dereferences the connector directly.
    /// </summary>
    public void init()
    {
        characterController = GetComponent<CharacterController>();
        characterPrefab = GetComponent<CharacterPrefab>();
        gameUnit = GetComponent<GameUnitConnector>().gameUnit;
    }

    /// <summary>
    /// Eating is harmful unless the Eating stat for the element is true; a null or empty element
    /// counts as harmless.
    /// </summary>
    public bool isElementEatingHarmful(string element)
    {
        if (element.IsNullOrEmpty() || characterController.connector["Eating"][element].asBool)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Full absorption (an Absorption stat of 100 or more for the type) is checked first and
    /// overrides the Contact stat, in which case the result is considerArmorAsDamage. Otherwise a
    /// null or empty element is harmless, and a true Contact stat means immunity. A null element
    /// still goes through the absorption check, as physical.
    /// </summary>
    public bool isElementContactHarmful(string element,bool considerArmorAsDamage=false)
    {
        if (wouldElementBeAbsorbed(element))
        {//false by default, unless stated
            if (considerArmorAsDamage)
            {
                return true;
            }

            return false;
        }
        if (element.IsNullOrEmpty() || characterController.connector["Contact"][element].asBool)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Variant keyed by the string hash of a Contact stat name: it is harmful when a key with that
    /// hash has a false value, and false when no key matches.
    /// </summary>
    public bool isElementContactHarmful(int element)
    {
        StatGroup sg = characterController.connector["Contact"];

        foreach (string s in sg.stats.Keys)
        {
            if (s == "Lava" && "Lava".GetHashCode() == element)
            {
                Debug.LogError(s.GetHashCode() + " " + element);
            }
            if (s.GetHashCode() == element && !sg.stats[s].asBool)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An element is absorbed when its damage type has an Absorption stat of at least 100; lava
    /// reads fireAbsorption, and unknown or empty elements read physicalAbsorption.
    /// </summary>
    public bool wouldElementBeAbsorbed(string element)
    {
        string damageType = getDamageTypeFromElement(element);
        if (characterController.connector["StatsTier0"][damageType + "Absorption"].asFloat >= 100.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walkable when the element is null or empty, or when its WalkOn stat is true.
    /// </summary>
    public bool isElementWalkable(string element)
    {
        if (element.IsNullOrEmpty() || characterController.connector["WalkOn"][element].asBool)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies food, where amount is a percentage of max health and positive means heal. Harmful
    /// food flips the sign; harmless food is scaled by incomingHealingMultiplier and hurts only if
    /// that scaling makes it negative. Returns Killed on death, Hit for hurtful food, and Absorbed
    /// otherwise, including zero amounts.
    /// </summary>
    public DamageOutcome eatHealing(float amount, string element, string perksToApply)
    {
        int iAmount = Mathf.RoundToInt(amount);
        string damageType = getDamageTypeFromElement(element);
        bool performHitAnim = false;

        // A zero amount skips the percentage conversion, the blink events and the numbers, and
        // only plays the good eating sound.
        if (iAmount != 0)
        {
            bool isHurt = false;
            if (isElementEatingHarmful(element))
            {
                isHurt = true;
                // Harmful food is negated before any scaling, so incomingHealingMultiplier never
                // applies to it.
                iAmount = -iAmount;
            }
            else
            {
                iAmount = Mathf.RoundToInt(iAmount * characterController.incomingHealingMultiplier);
                if (iAmount < 0)
                {
                    isHurt = true;
                }
            }
            if (isHurt)
            {
                // Converts percent to points: -20 with 150 max health gives -30. This negative
                // value is what onDamageBlink and onFullDamageEffect receive, with the character
                // itself named as dealer.
                iAmount = Mathf.RoundToInt(iAmount * 0.01f * characterController.maxHealthPoints);
                if (onDamageBlink != null)
                {
                    onDamageBlink(iAmount, characterController);
                }
                if (onFullDamageEffect != null)
                {
                    onFullDamageEffect(iAmount, 0.0f, characterController, false);
                }

                characterController.animatorSetTrigger("hit");
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", "eatBad", this.transform, EvilAudioManager.LoopType.NoLoop);
                performHitAnim = true;
            }
            else
            {
                // Same conversion for healing: 20 percent of 150 max health gives 30.
                iAmount = Mathf.RoundToInt(iAmount * 0.01f * characterController.maxHealthPoints);
                if (onHealingBlink != null)
                {
                    onHealingBlink(iAmount, characterController);
                }
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", "eatGood", this.transform, EvilAudioManager.LoopType.NoLoop);
            }
            // Flying numbers get the signed point amount, so damage shows as negative.
            FlyingNumbersGui.createDamage(characterController.characterPrefab.flyingNumbers.position, iAmount, damageType);
        }
        else
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "eatGood", this.transform, EvilAudioManager.LoopType.NoLoop);
        }

        if (onEatenStuff != null)
        {
            // Reported with the sign flipped: positive for damage, negative for healing.
            onEatenStuff(-iAmount, characterController);
        }

        if (!perksToApply.IsNullOrEmpty())
        {
            // Perks from food name the eater as their source; each notified perk shows one flying
            // icon per comma-separated entry in perkIcons.
            List<Perk> perks = characterController.applyPerks(perksToApply, characterController);

            foreach (Perk p in perks)
            {
                if (p.perkNotified)
                {
                    string[] icons = p.perkIcons.Split(',');
                    foreach (string i in icons)
                    {
                        FlyingNumbersGui.createFlyingIcon(characterController.characterPrefab.flyingNumbers.position, i);
                    }
                }
            }
        }

        // iAmount is already a signed health delta at this point, unlike hit, which negates its
        // impact power before this call.
        bool onDeath = modifyHealth(iAmount, characterController);
        if (onDeath)
        {
            characterController.die(null);//passing null instead of combatant, because I want to allow override from the player
            return DamageOutcome.Killed;
        }

        if (performHitAnim)
        {
            return DamageOutcome.Hit;
        }
        else
        {
            return DamageOutcome.Absorbed;
        }
    }

    /// <summary>
    /// Unknown, null or empty elements fall back to physical.
    /// </summary>
    public static string getDamageTypeFromElement(string element)
    {
        if (!element.IsNullOrEmpty() && elementToDamageTypeMap.ContainsKey(element))
        {
            return elementToDamageTypeMap[element];
        }
        return "physical";
    }

    /// <summary>
    /// Main damage pipeline, where positive impactPower is damage and negative is healing that
    /// skips dodge, critical and armor. The steps run in this order: deny checks, avoid, dodge,
    /// critical roll, dealer rewrite, critical scaling, mitigation, player multipliers, stun,
    /// healing scaling, perks, health change, then reactions. The method returns the first outcome
    /// reached.
    /// </summary>
    public DamageOutcome hit(int impactPower, int stunPower, string perksToApply, string damagingElement, CharacterController trueDealer, DamageDealer.HitFlags flags = DamageDealer.HitFlags.None, float stopTimeInflicted = 0)
    {
        if (onAnyHit != null)
        {
            onAnyHit(impactPower, trueDealer);
        }

        // An invulnerable target has already fired onAnyHit above, but takes nothing here, not
        // even stun or perks.
        if (invulnerable)
        {
            return DamageOutcome.ExternalDeny;
        }

        // Dead and externally denied targets are skipped; IsScriptedDialog only bypasses
        // externalDeny.
        if (characterController.isDead() || (externalDeny && ((flags & DamageDealer.HitFlags.IsScriptedDialog) != DamageDealer.HitFlags.IsScriptedDialog)))
        {
            return DamageOutcome.ExternalDeny;
        }

        // Computed from the incoming element. The dealer may rewrite damagingElement below, but
        // this type is not recomputed, while the true-damage checks read the rewritten element.
        string damageType = getDamageTypeFromElement(damagingElement);

        // Kept to decide whether flying numbers are shown, even if mitigation brings the power
        // down to zero.
        int originalDamage = impactPower;

        bool isCriticalHit = false;

        if (impactPower > 0)
        {
            if (avoidDamage)
            {
                FlyingNumbersGui.createOnomatopoeia(characterController.characterPrefab.flyingNumbers.position, CatalogManager.Self["Avoided"], GameOptions.Self.dodgeAuxColor);
                return DamageOutcome.Avoided;
            }
            else if ((flags & DamageDealer.HitFlags.CannotBeDodged) != DamageDealer.HitFlags.CannotBeDodged && rollDodge(trueDealer)
                && !wouldElementBeAbsorbed(damageType))
            {
                // A dodge needs a dodgeable hit, a successful roll and a damage type that is not
                // fully absorbed, so absorbed hits are never reported as dodges. Passing
                // damageType works because each type maps to itself.
                characterController.animatorSetTrigger("dodge");
                FlyingNumbersGui.createOnomatopoeia(characterController.characterPrefab.flyingNumbers.position, CatalogManager.Self["Dodged"], GameOptions.Self.dodgeAuxColor);
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", "dodge", this.transform, EvilAudioManager.LoopType.NoLoop);

                if (onDodged != null)
                {
                    onDodged(trueDealer);
                }
                return DamageOutcome.Dodged;
            }

            // Criticals need a known dealer and no CannotBeCritical flag; the roll happens before
            // the dealer's preprocessing, which can still change it by ref.
            if (trueDealer != null 
                && (flags & DamageDealer.HitFlags.CannotBeCritical) != DamageDealer.HitFlags.CannotBeCritical)
            {
                isCriticalHit = rollCritical(trueDealer);
            }

            if (trueDealer != null)
            {
                // The dealer may rewrite power, perks, element, critical state and flags through
                // ref before any of them are used below.
                trueDealer.onPreProcessingDamageEvent(ref impactPower, ref perksToApply, ref damagingElement, ref isCriticalHit, ref flags, characterController);
            }

            if (isCriticalHit)
            {
                FlyingNumbersGui.createOnomatopoeia(characterController.characterPrefab.flyingNumbers.position, CatalogManager.Self["CriticalStrike"], GameOptions.Self.criticalAuxColor);
                // Critical scaling reads brutalityMultiplier from the target, not the dealer: 40
                // power with a multiplier of 1.5 becomes 60.
                impactPower = Mathf.RoundToInt((float)impactPower * (characterController.brutalityMultiplier));
                CameraController.Self.shakeCamera(0.5f, ShakeClass.Buzz);

                if (trueDealer != null)
                {
                    trueDealer.onCriticalEvent(characterController);
                }
            }

            // True damage always shows a random slam word, Slam1 to Slam4, since the upper bound
            // of the int Random.Range is exclusive.
            if (damagingElement == "true")
            {
                FlyingNumbersGui.createOnomatopoeia(characterController.characterPrefab.flyingNumbers.position, CatalogManager.Self["Slam" + Random.Range(1, 5)], GameOptions.Self.criticalAuxColor);
            }


            // True damage skips absorption and armor unless the target is trueDamageImmune; in
            // that case it is mitigated with the trueAbsorption and trueArmor stats.
            if (damagingElement != "true" || characterController.trueDamageImmune)
            {//pure damage goes trough
                // Absorption removes a percentage first, then armor divides what is left. Example:
                // 100 power with 20 rainbow and 10 type absorption loses 30, leaving 70; with 50
                // total armor, 70 * 100/150 rounds to 47. Absorption of 100 or more drives the
                // power to zero or below.
                int damageAmount = Mathf.RoundToInt((float)impactPower * (characterController.connector["StatsTier0"]["rainbowAbsorption"].asFloat * 0.01f + characterController.connector["StatsTier0"][damageType + "Absorption"].asFloat * 0.01f));
                impactPower -= damageAmount;
                impactPower = Mathf.RoundToInt((float)impactPower * (100.0f / (100.0f + characterController.connector["StatsTier0"]["rainbowArmor"].asFloat + characterController.connector["StatsTier0"][damageType + "Armor"].asFloat)));
            }

            // Fully mitigated hits suppress both the hit animation and onFullDamageEffect.
            if (impactPower <= 0)
            {
                flags |= DamageDealer.HitFlags.NoHitAnimation;
            }
            else if (characterController.characterType == CharacterController.CharacterType.Player && ArenaGameplay.Self == null)
            {
                // Outside the arena, damage to players is scaled by the friendly fire multiplier
                // when another player dealt it. In all other cases, including self damage and hits
                // with no dealer, the difficulty multiplier is used.
                if (trueDealer != null && trueDealer.characterType == CharacterController.CharacterType.Player && this.characterController != trueDealer)
                {
                    impactPower = Mathf.RoundToInt((float)impactPower * GameOptions.Self.friendlyFireMultiplier);
                }
                else
                {
                    impactPower = Mathf.RoundToInt((float)impactPower * GameDifficulty.currentDifficulty.damageToPlayerMultiplier);
                }
            }

            // Raised for every positive hit that got this far, even when mitigation brought it to
            // zero.
            if (onDamageBlink != null)
            {
                onDamageBlink(impactPower, trueDealer);
            }

            if (onFullDamageEffect != null && (flags & DamageDealer.HitFlags.NoHitAnimation) != DamageDealer.HitFlags.NoHitAnimation)
            {
                onFullDamageEffect(impactPower, stopTimeInflicted, trueDealer, isCriticalHit);
            }
        }

        // Stun applies even to hits that do no damage; its return value is used below to skip the
        // stun-tick and hit-animation branches.
        bool wakedUp = false;
        if (stunPower > 0)
        {
            wakedUp = characterController.stun(stunPower);
        }

        // Healing is scaled by incomingHealingMultiplier and announced only if the result is still
        // negative.
        if (impactPower < 0)
        {
            impactPower = Mathf.RoundToInt((float)impactPower * characterController.incomingHealingMultiplier);
            if (impactPower < 0 && onHealingBlink != null)
            {
                onHealingBlink(impactPower, trueDealer);
            }
        }

        if (!perksToApply.IsNullOrEmpty())
        {
            // Perks here name the dealer as their source, unlike eatHealing.
            List<Perk> perks = characterController.applyPerks(perksToApply, trueDealer);

            foreach (Perk p in perks)
            {
                if (p.perkNotified)
                {
                    string[] icons = p.perkIcons.Split(',');
                    foreach (string i in icons)
                    {
                        FlyingNumbersGui.createFlyingIcon(characterController.characterPrefab.flyingNumbers.position, i);
                    }
                }
            }
        }
        // Numbers show the health delta, so a hit shows as negative; nothing is shown when the
        // incoming power was zero.
        if (originalDamage != 0)
        {
            FlyingNumbersGui.createDamage(characterController.characterPrefab.flyingNumbers.position, -impactPower, damageType);
        }

        // Negates power into a health delta, which onPreDeath may still change.
        bool onDeath = modifyHealth(-impactPower, trueDealer);
        if (onDeath)
        {
            // The dealer is told about the kill first, then the target dies, then the taunts
            // depend on the game mode and on who died.
            if (trueDealer != null)
            {
                trueDealer.onKilledTargetEvent(characterController);
            }

            characterController.die(trueDealer);

            // In the arena, only a player victim shakes the camera, and a living player killer
            // taunts privately.
            if (ArenaGameplay.Self != null)
            {
                if(characterController.characterType == CharacterController.CharacterType.Player)
                {
                    CameraController.Self.shakeCamera(0.5f, ShakeClass.Buzz);
                    if(trueDealer != null && trueDealer.characterType == CharacterController.CharacterType.Player && !trueDealer.isDead())
                    {
                        trueDealer.sayPrivateTaunt();
                    }
                }
            }
            else if (characterController.characterType == CharacterController.CharacterType.Player)
            {
                CameraController.Self.shakeCamera(0.5f, ShakeClass.Buzz);

                // Outside the arena, a living player killer apologises and a living non-player
                // killer taunts.
                if (trueDealer != null)
                {
                    if (trueDealer.characterType == CharacterController.CharacterType.Player)
                    {
                        if (!trueDealer.isDead())
                            trueDealer.sayGenericSorry();
                    }
                    else if (!trueDealer.isDead())
                        trueDealer.sayGenericTaunt();
                }
            }
            else
            {
                // A player who kills a non-player taunts on every critical kill, even when dead;
                // otherwise it taunts with a 5 percent chance, but only when alive.
                if (trueDealer != null && trueDealer.characterType == CharacterController.CharacterType.Player && (isCriticalHit || (Random.Range(0, 100) < 5 && !trueDealer.isDead())))
                {
                    trueDealer.sayPrivateTaunt();
                }
            }

            if (isCriticalHit)
            {
                return DamageOutcome.CriticalKilled;
            }
            else
            {
                return DamageOutcome.Killed;
            }
        }

        // Runs when the character is stunned and stun() did not return true for this hit. Flying
        // characters are left alone and fall through to Hit, DontWakeStunned returns Absorbed, and
        // any other hit lifts the stun.
        if (characterController.isStunned() && !wakedUp)
        {//stun tick if its already stunned and not just stunned
            if (characterController.flying)
            {//do not apply hurt if flying, since its animation always stays on
                
            }
            else if ((flags & DamageDealer.HitFlags.DontWakeStunned) != DamageDealer.HitFlags.DontWakeStunned)
            {
                characterController.unstun();
            }
            else
            {
                return DamageOutcome.Absorbed;
            }
        }
        else
        {
            // Zero or negative power at this point, including all healing, reports Absorbed.
            if (impactPower <= 0)
            {
                return DamageOutcome.Absorbed;
            }
            else
            {
                if (!wakedUp && impactPower > 0)
                {
                    if ((flags & DamageDealer.HitFlags.NoHitAnimation) != DamageDealer.HitFlags.NoHitAnimation)
                    {
                        // Flying characters get the hurt trigger, other non-players get hit with a
                        // hit-stop index, and players get no trigger here.
                        if (characterController.flying)
                        {
                            characterController.animatorSetTrigger("hurt");
                        }
                        else if (characterController.characterType != CharacterController.CharacterType.Player)
                        {
                            // Maps hit-stop time to an animation index: above 0.7 gives 3, above
                            // 0.5 gives 2, above 0.3 gives 1, and anything else gives 0, so 0.6
                            // gives 2.
                            int stopTimeType = 0;

                            if (stopTimeInflicted > 0.7f)
                            {
                                stopTimeType = 3;
                            }
                            else if (stopTimeInflicted > 0.5f)
                            {
                                stopTimeType = 2;
                            }
                            else if (stopTimeInflicted > 0.3f)
                            {
                                stopTimeType = 1;
                            }

                            characterController.animatorSetFloat("stopTimeHitIndex", stopTimeType);
                            characterController.animatorSetTrigger("hit");
                        }
                    }
                }
            }
        }

        if (isCriticalHit)
        {
            return DamageOutcome.CriticalHit;
        }
        else
        {
            return DamageOutcome.Hit;
        }
    }

    /// <summary>
    /// Applies a signed health delta and reports whether health ended at zero or below. onPreDeath
    /// runs only when the delta would reach that point, and it can shrink the delta by ref to keep
    /// the character alive.
    /// </summary>
    bool modifyHealth(int amount, CharacterController trueDealer)
    {
        if (onPreDeath != null && characterController.healthPoints + amount <= 0) {
            onPreDeath(ref amount,trueDealer);
        }

        characterController.healthPoints += amount;
        if (characterController.healthPoints <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Health loss with no events, numbers, perks or mitigation; only invulnerability blocks it,
    /// and a lethal amount kills with no dealer credited.
    /// </summary>
    public void applyHiddenDamage(int amount, CharacterController trueDealer)
    {
        if (invulnerable)
        {
            return;
        }

        if (modifyHealth(-amount, trueDealer))
        {
            characterController.die(null);
            return;
        }
    }

    /// <summary>
    /// Chances are in tenths of a percent. Random.Range(0, 1000) yields 0 to 999, so a dodgeChance
    /// of 150 minus an accuracy of 50 leaves 100, which is a 10 percent dodge.
    /// </summary>
    bool rollDodge(CharacterController trueDealer)
    {
        float netDodgeChance = characterController.dodgeChance; 
        if (trueDealer != null)
        {
            netDodgeChance -= trueDealer.accuracy;
        }
        if (netDodgeChance <= 0.0f)
        {
            return false;
        }
        if (Random.Range(0, 1000) < netDodgeChance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same per-mille roll, applied to the dealer's criticalChance; callers must pass a non-null
    /// dealer.
    /// </summary>
    bool rollCritical(CharacterController trueDealer)
    {
        if (Random.Range(0, 1000) < trueDealer.criticalChance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Time accumulates only while an entry is active; the callback runs when the time reaches
    /// tickPeriod, and the timer restarts at zero, dropping any excess. Each entry is then marked
    /// inactive, so registerAreaDamage must be called every frame to keep it, and an entry that is
    /// inactive at LateUpdate is removed. With a tickPeriod of 0.5 and 0.02 s frames, the callback
    /// runs every 25 frames.
    /// </summary>
    void LateUpdate()
    {
        for (int i = 0; i < areaDamages.Count; i++)
        {
            if (areaDamages[i].active)
            {
                areaDamages[i].currentTickTime += EvilTimer.deltaTime();
                if (areaDamages[i].currentTickTime >= areaDamages[i].tickPeriod)
                {
                    areaDamages[i].currentTickTime = 0;
                    if (areaDamages[i].onTick != null)
                    {
                        areaDamages[i].onTick(this);
                    }
                }
                areaDamages[i].active = false;
            }
            else
            {
                areaDamages.Remove(areaDamages[i]);
                // Steps back so the element that shifts into this slot is not skipped.
                i--;
            }
        }
    }

    /// <summary>
    /// Entries are matched by areaName: a repeat registration only reactivates the stored entry,
    /// keeping its timer and callback and ignoring those of the new object.
    /// </summary>
    public void registerAreaDamage(AreaDamage areaDamage)
    {
        bool alreadyRegistered = false;
        for (int i = 0; i < areaDamages.Count; i++)
        {
            if (areaDamages[i].areaName == areaDamage.areaName)
            {
                alreadyRegistered = true;
                areaDamages[i].active = true;
                break;
            }
        }
        if (!alreadyRegistered)
        {
            areaDamages.Add(areaDamage);
        }

    }

    /// <summary>
    /// Turns a hit into a fixed share of the target's max health. In the arena, and for pawns
    /// elsewhere, it becomes max plus one, so it kills from full health; players and bullies take
    /// half, and bosses a fifth, so 500 max gives 100. Other character types keep the incoming
    /// power. The element becomes true, so mitigation is skipped unless the target is
    /// trueDamageImmune, and the hit cannot be critical.
    /// </summary>
    public static void makeMortalStrike(ref int impactPower, ref string damagingElement, ref DamageDealer.HitFlags flags, CharacterController target)
    {
        if (ArenaGameplay.Self != null)
        {
            impactPower = target.maxHealthPoints + 1;
        }
        else
        {
            switch (target.characterType)
            {
                case CharacterController.CharacterType.Player:
                    impactPower = Mathf.RoundToInt(target.maxHealthPoints * 0.5f);
                    break;
                case CharacterController.CharacterType.Boss:
                    impactPower = Mathf.RoundToInt(target.maxHealthPoints * 0.2f);
                    break;
                case CharacterController.CharacterType.Bully:
                    impactPower = Mathf.RoundToInt(target.maxHealthPoints * 0.5f);
                    break;
                case CharacterController.CharacterType.Pawn:
                    impactPower = target.maxHealthPoints + 1;
                    break;
            }
        }
        damagingElement = "true";
        flags |= DamageDealer.HitFlags.CannotBeCritical;
    }
}
