/*
 * Turns a hit on a DamageReceiver into a DamageOutcome, using either the stats of the throwable or
 * explosion on the same object or stats passed in directly, and expands comma-separated
 * friend-or-foe rules into concrete tags. A DamageDealer is attached through addDamageDealer,
 * which sets its type and caches the sibling behaviours that dealDamage reads. Each hit path first
 * refuses stunned targets unless CanDamageStunned is set. It then lets trueDealer react through
 * targetHittingEvent, which takes the outcome by ref. Sphere damage gathers the character layer
 * into a shared collider buffer, filters the results by translated tags and sends each receiver
 * through dealGenericDamage as AreaEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageDealer : MonoBehaviour
{
    /// <summary>
    /// Each value is a single bit, so values combine with | and are tested by masking, e.g. (flags
    /// &amp; CanDamageStunned) == CanDamageStunned.
    /// </summary>
    [Flags]
    public enum HitFlags
    {
        None = 0,
        /// <summary>
        /// Flag to not play the hit animation.
        /// </summary>
        NoHitAnimation = 1 << 0, // 0x00000001
        /// <summary>
        /// Flag to forbid affected characters to just dodge the attack such as dodging based on perks.
        /// </summary>
        CannotBeDodged = 1 << 1, // 0x00000002
        /// <summary>
        /// Flag to allow damages on characters that are currently stunned.
        /// </summary>
        CanDamageStunned = 1 << 2, //  0x00000004
        /// <summary>
        /// Flag to identify attacks from Scripted Dialogs, attacks that shouldn't update any aggro.
        /// </summary>
        IsScriptedDialog = 1 << 3, // 0x00000008
        /// <summary>
        /// Flag to avoid damage dealers that should wake targets from their stunned status.
        /// </summary>
        DontWakeStunned = 1 << 4, //  0x00000010
        /// <summary>
        /// Flag to avoid damage dealers that shouldn't roll for critical attacks.
        /// </summary>
        CannotBeCritical = 1 << 5, // 0x00000020
    }

    //Distinct types of DamageDealers
    private DamageDealerTypes myType;

    //These behaviour refer to the actual item that deals damages, to avoid creation of new behaviours that replicate stats of items for processing damages
    public ThrowBehaviour throwBehaviour;
    public ExplosionBehaviour explosionBehaviour;
    public BulletBehaviour bulletBehaviour;

    //The real character behind becoming a damage dealer, could be a scriptassociated character, a player throwing an item, a minion attacking, the object "self"
    public CharacterController trueDealer;

    /// <summary>
    /// Adds the component at runtime and sets myType before init, because dealDamage switches on
    /// that type; a type other than Throwable or Explosion makes dealDamage return Error.
    /// </summary>
    public static DamageDealer addDamageDealer(GameObject go, DamageDealerTypes type)
    {
        DamageDealer rv = go.AddComponent<DamageDealer>();
        rv.myType = type;

        rv.init();

        return rv;
    }

    /// <summary>
    /// Caches the sibling behaviours present on this object; a missing one stays null, so the
    /// Throwable branch of dealDamage needs a ThrowBehaviour and the Explosion branch needs an
    /// ExplosionBehaviour.
    /// </summary>
    private void init()
    {
        throwBehaviour = GetComponent<ThrowBehaviour>();
        explosionBehaviour = GetComponent<ExplosionBehaviour>();
        bulletBehaviour = GetComponent<BulletBehaviour>();
    }

    /// <summary>
    /// Aggro only goes to non-player targets, whose controller is cast to NPCController to reach
    /// its TargetingBehaviour; an NPC without one receives nothing.
    /// </summary>
    public void transferAggro(DamageReceiver target, float aggroAmount)
    {
        if (target.characterController.characterType != CharacterController.CharacterType.Player)
        {
            TargetingBehaviour targetingBehaviour = ((NPCController)target.characterController).targetingBehaviour;
            if (targetingBehaviour != null)
            {
                transferAggro(targetingBehaviour, aggroAmount);
            }
        }
    }

    private void transferAggro(TargetingBehaviour targetTargeting, float aggroAmount)
    {
        // Aggro is credited to trueDealer and not to this object, so a thrown item or an explosion
        // points the enemy at the character behind it.
        targetTargeting.addAggro(aggroAmount, trueDealer);
    }

    public DamageOutcome dealDamage(DamageReceiver target, Vector3 hitPosition, HitFlags flags = HitFlags.None)
    {
        DamageOutcome rv;
        // A stunned target is only hit when the caller passes CanDamageStunned; otherwise the
        // outcome is Avoided and target.hit is not called, but trueDealer is still notified below.
        if (target.characterController.isStunned() && ((flags & DamageDealer.HitFlags.CanDamageStunned) != DamageDealer.HitFlags.CanDamageStunned))
        {
            rv = DamageOutcome.Avoided;
        }
        else
        {
            switch (myType)
            {
                case DamageDealerTypes.Throwable:
                    // Damage is the thrown impact, meaning the item's power scaled by the
                    // thrower's multiplier; the element comes from the connector's Fixed data.
                    DamageOutcome dOutcome = target.hit(
                        throwBehaviour.thrownImpactPower,
                        throwBehaviour.stunPower,
                        throwBehaviour.onHitPerks,
                        throwBehaviour.connector["Fixed"]["element"].asString,
                        this.trueDealer,
                        flags
                    );

                    // Only Dodged and ExternalDeny suppress feedback; any other outcome that
                    // target.hit returns plays a sound and spawns a hit effect.
                    if ((dOutcome != DamageOutcome.Dodged) && (dOutcome != DamageOutcome.ExternalDeny))
                    {
                        // A configured special sound replaces the object's own impact sound, so
                        // only one of the two plays.
                        if (!string.IsNullOrEmpty(throwBehaviour.specialHitSound))
                        {
                            EvilAudioManager.Self.PlaySFX3D("3DSOUND", throwBehaviour.specialHitSound, this.transform, EvilAudioManager.LoopType.NoLoop);
                        }
                        else
                        {
                            throwBehaviour.objectController.playImpactSound();
                        }

                        // The effect spawns one unit further along z than the hit point; without a
                        // special prefab the generic hit effect is used, otherwise the prefab name
                        // is looked up under StaticObjects/.
                        if (StringExt.IsNullOrEmpty(throwBehaviour.specialHitPrefab))
                        {
                            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/GenericHit", hitPosition + new Vector3(0,0,1), Quaternion.identity, null);
                        }
                        else
                        {
                            SceneManager.Self.AddGamePrefab("StaticObjects/"+throwBehaviour.specialHitPrefab, hitPosition + new Vector3(0, 0, 1), Quaternion.identity, null);
                        }
                    }
                    rv = dOutcome;
                    break;
                case DamageDealerTypes.Explosion:
                    // CannotBeDodged and CanDamageStunned are added to the flags sent to
                    // target.hit; the stunned check above has already used the caller's flags as
                    // passed.
                    rv = target.hit(explosionBehaviour.impactPower, explosionBehaviour.stunPower, explosionBehaviour.onHitPerks, explosionBehaviour.explosionElement, this.trueDealer, flags | DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned);
                    break;

                default:
                    rv = DamageOutcome.Error;
                    break;
            }
        }

        // Runs for every outcome, including Avoided and Error. The listener may overwrite rv
        // through the ref argument, so the method returns whatever value it leaves.
        if ( trueDealer != null)
        {
            trueDealer.targetHittingEvent(target.characterController, ref rv, myType);
        }        

        return rv;
    }
    /// <summary>
    /// Tag strings are split on plain commas with empty entries kept and spaces not trimmed, so
    /// "a,,b" yields an empty tag and "a, b" yields " b".
    /// </summary>
    private static string[] separator = new string[] { "," };
    /// <summary>
    /// The faction and player tags that clearFriendOrFoeTags strips before new ones are applied;
    /// players above player4 are not in this list.
    /// </summary>
    private static string[] fofTags = new string[] {
        "friend"
        ,"foe"
        ,"player1"
        ,"player2"
        ,"player3"
        ,"player4"
    };

    /// <summary>
    /// Applies the same stunned rule and trueDealer notification as dealDamage but takes its stats
    /// as arguments, so no DamageDealer component is needed. damageType only reaches the listener,
    /// while stopTimeInflicted only reaches target.hit.
    /// </summary>
    public static DamageOutcome dealGenericDamage(DamageReceiver target, int impactPower, int stunPower, string perksToApply, string damageElement, CharacterController trueDealer, DamageDealerTypes damageType, HitFlags flags = HitFlags.None, float stopTimeInflicted = 0)
    {
        DamageOutcome rv;
        if (target.characterController.isStunned() && ((flags & DamageDealer.HitFlags.CanDamageStunned) != DamageDealer.HitFlags.CanDamageStunned))
        {
            rv = DamageOutcome.Avoided;
        }
        else
        {
            rv = target.hit(impactPower, stunPower, perksToApply, damageElement, trueDealer, flags, stopTimeInflicted);
        }

        if ( trueDealer != null )
        {
            trueDealer.targetHittingEvent(target.characterController, ref rv, damageType);
        }

        return rv;
    }

    public static void dealGenericSphereDamage(CharacterController generator, Vector3 origin, float radius, string hitTags, bool includeSelf, int impactPower, int stunPower, string perksToApply, string damageType, HitFlags flags = HitFlags.None)
    {
        // A null result, which empty or null hitTags produce, means every receiver in range
        // qualifies.
        string[] tags = friendOrFoeTagTranslator(generator.connector.gameUnit, hitTags);

        // Only colliders on the character layer are collected, triggers included, written into the
        // shared GameOptions.detectedColliders buffer, so the count cannot exceed that buffer's
        // length.
        int numberOfHits = Physics.OverlapSphereNonAlloc(origin, radius, GameOptions.detectedColliders, (1 << GameOptions.characterLayer), QueryTriggerInteraction.Collide);

        for (int i = 0; i < numberOfHits; i++)
        {
            DamageReceiver generatorDR = generator.GetComponent<DamageReceiver>();
            // Each collider is resolved to its root object, and no deduplication happens, so every
            // collider of one character within range produces its own hit.
            DamageReceiver hitDR = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<DamageReceiver>();

            if (hitDR == null)
            {
                continue;
            }

            // The generator's own receiver is skipped unless includeSelf is set.
            if ((hitDR == generatorDR) && (!includeSelf))
            {
                continue;
            }

            bool tagOk = false;
            if (tags == null)
            {
                tagOk = true;
            }
            else
            {
                GameUnit gu = hitDR.characterController.connector.gameUnit;
                // A receiver qualifies if it carries any one of the translated tags.
                for (int t = 0; t < tags.Length; t++)
                {
                    if (gu.isTagged(tags[t]))
                    {
                        tagOk = true;
                        break;
                    }
                }
            }

            if (tagOk)
            {
                // Each hit is reported as AreaEffect, is credited to the generator and has no stop
                // time.
                DamageDealer.dealGenericDamage(hitDR, impactPower, stunPower, perksToApply, damageType, generator, DamageDealerTypes.AreaEffect, flags);
            }
        }
    }

    public static void killSphere(CharacterController generator, Vector3 origin, float radius, string hitTags, bool includeSelf = true)
    {
        // Deals 10000 impact with no stun, no perks, the element string "true" and flags that
        // bypass dodging and the stunned check. includeSelf defaults to true, so the generator is
        // hit too when it is in range and matches.
        dealGenericSphereDamage(generator, origin, radius, hitTags, includeSelf, 10000, 0, string.Empty, "true", HitFlags.CannotBeDodged | HitFlags.CanDamageStunned);
    }

    /// <summary>
    /// Sets the tags of a target with Faction tags using a Faction self reference
    /// </summary>
    /// <param name="selfGu">Reference Faction</param>
    /// <param name="targetGu">Target Faction</param>
    /// <param name="tags">"SELF" - Affects Same Faction an Player -- "SAME" - Affects same Faction -- "OPPOSITE" Affects Inverse Faction</param>
    public static void friendOrFoeTagSet(GameUnit selfGu, GameUnit targetGu, string tags, List<string> oldTags = null)
    {
        // Needs a non-null tags string, unlike the string overload of friendOrFoeTagTranslator,
        // which returns null for null input.
        string[] tagsSplit = tags.Split(separator, StringSplitOptions.None);
        friendOrFoeTagSet(selfGu, targetGu, tagsSplit, oldTags);
    }

    /// <summary>
    /// Sets the tags of a target with Faction tags using a Faction self reference
    /// </summary>
    /// <param name="selfGu">Reference Faction</param>
    /// <param name="targetGu">Target Faction</param>
    /// <param name="tags">"SELF" - Affects Same Faction an Player -- "SAME" - Affects same Faction -- "OPPOSITE" Affects Inverse Faction</param>
    public static void friendOrFoeTagSet(GameUnit selfGu, GameUnit targetGu, string[] tags, List<string> oldTags = null)
    {        
        // Translation reads selfGu's tags before targetGu is cleared, so it still works when both
        // are the same unit.
        string[] translatedTags = friendOrFoeTagTranslator(selfGu, tags);

        // When oldTags is given, the removed faction tags are appended to it, so the caller learns
        // which tags were replaced.
        clearFriendOrFoeTags(targetGu, oldTags);

        for (int t = 0; t < translatedTags.Length; t++)
        {
            targetGu.tag(translatedTags[t]);
        }

        // After retagging, a character re-initialises its current item action handler, if it has
        // one.
        CharacterController cc = targetGu.gameObject.GetComponent<CharacterController>();
        if (cc != null)
        {
            CharacterController.Action handler = cc.getItemActionHandler();
            
            if (handler != null)
            {
                handler.initAction(cc, true);
            }
        }
    }

    /// <summary>
    /// Each removed tag is recorded into clearedTags before it is untagged; tags outside fofTags
    /// stay on the unit.
    /// </summary>
    private static void clearFriendOrFoeTags(GameUnit targetGu, List<string> clearedTags = null)
    {
        for (int ft = 0; ft < fofTags.Length; ft++)
        {
            if (targetGu.isTagged(fofTags[ft]))
            {
                if (clearedTags != null)
                {
                    clearedTags.Add(fofTags[ft]);
                }
                targetGu.untag(fofTags[ft]);
            }
        }
    }

    /// <summary>
    /// Returns null, not an empty array, for null or empty input; dealGenericSphereDamage treats
    /// null as no filter.
    /// </summary>
    public static string[] friendOrFoeTagTranslator(GameUnit selfGu, string csvTags)
    {
        if (StringExt.IsNullOrEmpty(csvTags))
        {
            return null;
        }

        string[] splitTags = csvTags.Split(separator, StringSplitOptions.None);

        return friendOrFoeTagTranslator(selfGu, splitTags);
    }

    public static string[] friendOrFoeTagTranslator(GameUnit selfGu, string[] splitTags)
    {
        if (splitTags == null)
        {
            return null;
        }

        // Results keep input order and may hold duplicates, e.g. "SAME,SELF" on a foe unit adds
        // foe twice.
        List<string> tagList = new List<string>();
        for (int t = 0; t < splitTags.Length; t++)
        {
            switch (splitTags[t])
            {
                // SELF adds the unit's own player tags and then foe if it has it; friend is never
                // added here. E.g. a unit tagged player2 and foe gives [player2, foe].
                case "SELF":
                    for (int i = 1; i <= GameOptions.Self.numberOfPlayers; i++)
                    {
                        if (selfGu.isTagged("player" + i))
                        {
                            tagList.Add("player" + i);
                        }
                    }
                    if (selfGu.isTagged("foe"))
                    {
                        tagList.Add("foe");
                    }
                    break;
                case "SAME":
                    // SAME depends on whether ArenaGameplay.Self exists: in arena mode it copies
                    // the foe and player tags, otherwise friend and foe.
                    if (ArenaGameplay.Self != null)
                    {
                        if (selfGu.isTagged("foe"))
                        {
                            tagList.Add("foe");
                        }
                        for (int i = 1; i <= GameOptions.Self.numberOfPlayers; i++)
                        {
                            if (selfGu.isTagged("player" + i))
                            {
                                tagList.Add("player" + i);
                            }
                        }
                    }
                    else
                    {
                        if (selfGu.isTagged("friend"))
                        {
                            tagList.Add("friend");
                        }
                        if (selfGu.isTagged("foe"))
                        {
                            tagList.Add("foe");
                        }
                    }                    
                    break;
                case "OPPOSITE":
                    // OPPOSITE swaps friend and foe. In arena mode each player tag held also adds
                    // every other player, e.g. with three players a player1 unit gets player2 and
                    // player3.
                    if (ArenaGameplay.Self != null)
                    {
                        if (selfGu.isTagged("friend"))
                        {
                            tagList.Add("foe");
                        }
                        if (selfGu.isTagged("foe"))
                        {
                            tagList.Add("friend");
                        }
                        for (int p = 1; p <= GameOptions.Self.numberOfPlayers; p++)
                        {
                            if (selfGu.isTagged("player" + p))
                            {
                                for (int i = 1; i <= GameOptions.Self.numberOfPlayers; i++)
                                {
                                    if (p != i)
                                    {
                                        tagList.Add("player" + i);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (selfGu.isTagged("friend"))
                        {
                            tagList.Add("foe");
                        }
                        if (selfGu.isTagged("foe"))
                        {
                            tagList.Add("friend");
                        }
                    }
                    break;
                // Any other entry passes through unchanged, so literal tags such as "friend" can
                // be mixed with the keywords.
                default:
                    tagList.Add(splitTags[t]);
                    break;
            }
        }

        return tagList.ToArray();
    }
}
