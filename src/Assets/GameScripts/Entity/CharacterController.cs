/*
 * Drives a game character on top of GenericController, reading almost every stat live from the RPG
 * unit behind connector, so perk or equipment changes show up on the next read. Movement has two
 * steps: move() only records a direction, and applyMovement() later probes the ground with
 * raycasts, then moves the transform or steers along an escape direction and retries once.
 * Per-frame helpers handle countdowns, carry animation, liquids and harmful floors. Equip and
 * unequip handlers subscribed in init() keep presets, set bonuses, perks and the handheld Action
 * in step with the inventory. The nested Action class runs item and special actions through init,
 * start, handle, finish and reset, charging mana to players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using BelnoTec;
using BelnoTec.Pathfind.NavMesh;

[LogicEngineClass]
public abstract class CharacterController : GenericController,IPathfindActor
{
    /// <summary>
    /// The type drives several branches below. Player reads the shared inventory, the global money
    /// and the active level tier. Trap skips generic taunts, and Boss never sets the swim animator
    /// bool.
    /// </summary>
    public enum CharacterType { Pawn, Bully, Boss, Player ,Trap };

    /// <summary>
    /// Backing field for currentAggroHeat, which reads and writes it with no extra logic.
    /// </summary>
    public int _currentAggroHeat;
    public CharacterType characterType;

    private ParticleSystem manaRegenParticles;
    private ParticleSystem hpRegenParticles;
    /// <summary>
    /// Each ActiveCounter pairs with the particle system of the same effect. While a counter is
    /// above zero, updateParticleEffects keeps that system playing and looping. At zero it only
    /// turns looping off, so callers should increment when an effect starts and decrement when it
    /// ends.
    /// </summary>
    public int manaRegenActiveCounter;
    public int hpRegenActiveCounter;
    private ParticleSystem egoBoostParticles;
    public int egoBoostActiveCounter;
    private ParticleSystem fireDripParticles;
    private ParticleSystem slimeDripParticles;
    private ParticleSystem mudDripParticles;
    public int fireDripActiveCounter;
    public int slimeDripActiveCounter;
    public int mudDripActiveCounter;

    public delegate void OnGenericCharacterEvent();

    public delegate void OnSpecificEvent(CharacterController targetOfEvent);

    /// <summary>
    /// manageSwim raises this every update. When the character is not on a liquid tile, the element
    /// is null and both flags are false.
    /// </summary>
    public delegate void OnLiquidInteractionUpdate(float deltaTime, string liquidElementName = null,
        bool isLiquidShallow = false, bool isLiquidWalkable = false);

    /// <summary>
    /// The outcome is passed by ref, so any subscriber can change the damage result seen by later
    /// subscribers and by the caller.
    /// </summary>
    public delegate void OnHittingTarget(CharacterController target, ref DamageOutcome outcome,
        DamageDealerTypes damageType);

    /// <summary>
    /// Every argument except the target is by ref, so subscribers can rewrite power, perks,
    /// element, critical state and flags before the hit is resolved. onPreProcessingDamageEvent
    /// raises it.
    /// </summary>
    public delegate void OnDamagePreProcessing(ref int impactPower, ref string perksToApply, ref string damagingElement, ref bool isCriticalHit, ref DamageDealer.HitFlags flags, CharacterController target);

    public delegate void OnPickedItem(ObjectController item);

    public delegate void OnCharacterInitEvent(CharacterController self);

    /// <summary>
    /// A subscriber that sets outcome to anything other than MustBeManaged replaces the default
    /// healing that eatObject would otherwise apply.
    /// </summary>
    public delegate void OnEating(EatableBehaviour eb, DamageReceiver dr, ref DamageOutcome outcome);

    public abstract bool isStunned();

    public abstract bool canBePicked();

    public abstract bool isDead();


    /// <summary>
    /// Holds only the shared perks added through applyBeliefsPerk or applyBeliefsPerks, so
    /// removeBeliefsPerks removes exactly those and nothing else.
    /// </summary>
    private List<Perk> currentBeliefPerks = new List<Perk>();

    protected Animator anim;

    protected Transform _pickedObject;

    protected ObjectController _pickedObjectObjectController;
    /// <summary>
    /// Number of equipped items per set name, the part of itemSet before '#'. attachSetItem and
    /// detachSetItem maintain it.
    /// </summary>
    private Dictionary<string, int> equippedSetItems = new Dictionary<string, int>();

    /// <summary>
    /// Position and size of the editor window. GUI.Window returns the dragged rectangle, and
    /// OnEditorGUI stores it back here.
    /// </summary>
    private Rect windowRect = new Rect(40f, 40f, 400f, 600f);

    /// <summary>
    /// PerkScript components added by addPerkScript, by the instance or the static overload.
    /// clearPerkScripts destroys every entry when the pooled object is deactivated.
    /// </summary>
    public List<PerkScript> attachedPerkScripts = new List<PerkScript>();

    private CustomPartsToFlash customPartsToFlash;

#pragma warning disable 0108
    /// <summary>
    /// The getter returns 0 while connector is null, but the setter dereferences connector
    /// unguarded, so it may only be used after setup. Every write fires onHealthPointsChanged, even
    /// when the value is unchanged.
    /// </summary>
    public int healthPoints
#pragma warning restore 0108
    {
        get
        {
            if (connector == null)
                return 0;
            return connector.gameUnit.rpgUnit.objectStats["Cumulative"]["currentHP"].asInt;
        }
        set
        {
            connector.gameUnit.rpgUnit.objectStats["Cumulative"]["currentHP"].asInt = value;
            if (onHealthPointsChanged != null)
                onHealthPointsChanged();
        }
    }

    /// <summary>
    /// Float division, for example 30 of 120 gives 0.25. A maxHP of 0 yields infinity or NaN rather
    /// than an exception.
    /// </summary>
    public float healthPercentage
    {
        get { return (float) healthPoints / (float) maxHealthPoints; }
    }

    /// <summary>
    /// Checks connector first because maxHealthPoints has no null guard of its own.
    /// </summary>
    public int missingHealthPoints
    {
        get
        {
            if (connector == null)
                return 0;
            return maxHealthPoints - healthPoints;
        }
    }

    /// <summary>
    /// Read from the StatsTier0 group, while the current value lives in the Cumulative group of
    /// objectStats.
    /// </summary>
    public int maxHealthPoints
    {
        get { return connector["StatsTier0"]["maxHP"].asInt; }
    }

    /// <summary>
    /// Same pattern as healthPoints. A null connector reads as 0, the setter needs a connector, and
    /// each write fires onManaPointsChanged.
    /// </summary>
    public int manaPoints
    {
        get
        {
            if (connector == null)
                return 0;
            return connector.gameUnit.rpgUnit.objectStats["Cumulative"]["currentMana"].asInt;
        }
        set
        {
            connector.gameUnit.rpgUnit.objectStats["Cumulative"]["currentMana"].asInt = value;
            if (onManaPointsChanged != null)
                onManaPointsChanged();
        }
    }

    public float manaPercentage
    {
        get { return (float) manaPoints / (float) maxManaPoints; }
    }

    public int missingManaPoints
    {
        get
        {
            if (connector == null)
                return 0;
            return maxManaPoints - manaPoints;
        }
    }

    public int maxManaPoints
    {
        get { return connector["StatsTier0"]["maxMana"].asInt; }
    }

    public int stunResistance
    {
        get { return connector["Fixed"]["stunResistance"].asInt; }
    }

    public bool trueDamageImmune
    {
        get { return connector["Fixed"]["TrueDamageImmunity"].asBool; }
    }

    /// <summary>
    /// The Effect group holds prefab and sound names used by spawnEffects, preDeathEffects and
    /// deathEffects. Those methods skip any entry that is null or empty.
    /// </summary>
    public string spawnGfx
    {
        get { return connector["Effect"]["spawnGfx"].asString; }
    }

    public string spawnSfx
    {
        get { return connector["Effect"]["spawnSfx"].asString; }
    }

    public string deathGfx
    {
        get { return connector["Effect"]["deathGfx"].asString; }
    }

    public string deathSfx
    {
        get { return connector["Effect"]["deathSfx"].asString; }
    }

    public string preDeathGfx
    {
        get { return connector["Effect"]["preDeathGfx"].asString; }
    }

    public string preDeathSfx
    {
        get { return connector["Effect"]["preDeathSfx"].asString; }
    }

    public string deathReplaceDebris
    {
        get { return connector["Effect"]["deathReplaceDebris"].asString; }
    }

    protected float pickupStopTime
    {
        get { return GameOptions.Self.basePickupStopTime; }
    }

    protected float throwStopTime
    {
        get { return GameOptions.Self.baseThrowStopTime; }
    }

    /// <summary>
    /// The stat is in hundredths, for example 25 gives a bonus of 0.25.
    /// </summary>
    protected float throwDistanceBonus
    {
        get { return connector["StatsTier0"]["throwRangeBonus"].asFloat * 0.01f; }
    }

    /// <summary>
    /// Players scale by throwPower and everything else by enemyPower, both in hundredths, for
    /// example 150 gives 1.5.
    /// </summary>
    public float throwImpactMultiplier
    {
        get
        {
            if (characterType == CharacterType.Player)
                return connector["StatsTier0"]["throwPower"].asFloat * 0.01f;
            return connector["StatsTier0"]["enemyPower"].asFloat * 0.01f;
        }
    }

    /// <summary>
    /// cooldownReduction is in thousandths, for example 200 gives 1 - 0.2 = 0.8. A value of 1000
    /// drives the multiplier to 0, and larger values make it negative.
    /// </summary>
    public float cooldownMultiplier
    {
        get { return 1f - connector["StatsTier0"]["cooldownReduction"].asFloat * 0.001f; }
    }

    /// <summary>
    /// The stat is in hundredths of a meter, for example 150 gives 1.5.
    /// </summary>
    public float detectHiddenMeters
    {
        get { return connector["StatsTier0"]["detectHidden"].asFloat * 0.01f; }
    }

    public CharacterPrefab characterPrefab;
    public FlyingNumbersQueueManager flyingNumbersQueueManager;
    public CharacterPreset characterPreset;
    public ObjectController objectController;
    public BossEncounterBehaviour bossEncounterBehaviour;
    public TalkBalloonBehaviour myTalkBalloon;
    protected Vector3 pickedObjectCenter;
    protected bool anim_walking;
    private int direction;
    public float stopTime;
    public float interactionStopTime;
    
    [ HideInInspector]
    public Vector3 realColliderSize;

    public bool freeMovement;

    protected bool _visible;

    /// <summary>
    /// Players count as visible exactly while they are alive and ignore _visible. Other characters
    /// report whatever was last assigned.
    /// </summary>
    public bool visible
    {
        get
        {
            if (characterType ==CharacterType.Player)
                return !isDead();
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }

    public RoomBehaviour spawnRoom;

    protected PerspectiveScaleFixer scaleManager;

    /// <summary>
    /// Set from the equipped item in init's equip handler or through setItemActionHandler, and
    /// cleared by the unequip handler when an EquipmentItem leaves the Equipment container.
    /// </summary>
    protected Action handheldItemActionHandler;

    public Action getItemActionHandler()
    {
        return handheldItemActionHandler;
    }

    /// <summary>
    /// Initializes the action as item-bound, so initAction attaches it to the connector of the item
    /// in Equipment slot 1 if it has none yet.
    /// </summary>
    public void setItemActionHandler(Action action,CharacterController ownerController )
    {
        handheldItemActionHandler = action;
        handheldItemActionHandler.initAction(ownerController, true);
    }

    /// <summary>
    /// A 3x3 table filled in init. It maps the sign index of x speed and of y speed (0 none, 1
    /// positive, 2 negative) to a direction code from 0 to 8, read by getDirection.
    /// </summary>
    int[,] directions;

    [ HideInInspector]
    public bool flying,recovering;

    protected float _collisionSize;

    /// <summary>
    /// These wrappers do nothing when anim is missing. A destroyed Animator also tests false in
    /// Unity, so callers need no checks of their own.
    /// </summary>
    public void animatorSetBool(string variableName, bool value)
    {
        if (anim)
            anim.SetBool(variableName, value);
    }

    public void animatorSetFloat(string variableName, float value)
    {
        if (anim)
            anim.SetFloat(variableName, value);
    }

    public void animatorSetTrigger(string variableName)
    {
        if (anim)
            anim.SetTrigger(variableName);
    }

    protected float originalXScale;

    private Vector3 _force;
    float forceTime;

    /// <summary>
    /// The getter fades the last assigned force linearly to zero over 0.25 s of timer 0. For
    /// example, (4,0,0) read 0.125 s later gives (2,0,0), and after 0.25 s Lerp clamps it to zero.
    /// Writes are dropped while walkLockPosition is set, and each accepted write restarts the fade.
    /// </summary>
    [ HideInInspector]
    public Vector3 force
    {
        get
        {
            return Vector3.Lerp(_force, Vector3.zero, (EvilTimer.timers[0].time - forceTime) / 0.25f);
        }
        set
        {
            if (walkLockPosition)
                return;
            _force = value;
            forceTime = EvilTimer.timers[0].time;
        }
    }
    
    /// <summary>
    /// The setter caches the ObjectController, so per-frame code avoids GetComponent. Assigning
    /// null clears the cache as well.
    /// </summary>
    protected Transform pickedObject
    {
        get
        {
            return _pickedObject;
        }
        set
        {
            _pickedObject = value;
            if (value == null)
                _pickedObjectObjectController = null;
            else
                _pickedObjectObjectController = _pickedObject.GetComponent<ObjectController>();
        }
    }


    protected ObjectController pickedObjectObjectController
    {
        get
        {
            return _pickedObjectObjectController;
        }
    }


    public Transform getPickedObject()
    {
        return pickedObject;
    }



    [ HideInInspector]
    public Vector3 dirVector;

    [ HideInInspector]
    public bool overrideSpeedFlag;


    [ HideInInspector]
    public Vector3 lastLookedDirection;

    public int currentAggroHeat
    {
        get
        {
            return _currentAggroHeat;
        }
        set
        {
            _currentAggroHeat = value; 
        }
    }
    public int aggroHeat;

    /// <summary>
    /// Players take the tier from the active level's configuration, and other characters from their
    /// Fixed Tier stat.
    /// </summary>
    public int tier
    {
        get
        {
            if (characterType == CharacterType.Player)
                return BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier;
            return connector["Fixed"]["Tier"].asInt;
        }
    }

    /// <summary>
    /// The Player branch casts to PlayerController, so the Player type must only be used on
    /// PlayerController instances, or the cast yields null.
    /// </summary>
    public float currentAimRadius
    {
        get
        {
            if (characterType == CharacterType.Player)
                return (this as PlayerController).throwMarkerBehaviour.getCurrentHitRadius();
            return connector["Fixed"]["aimRadius"].asFloat;
        }
    }

    /// <summary>
    /// Guards against a null connector and returns 0, unlike accuracy and the other combat stats
    /// below.
    /// </summary>
    public int criticalChance
    {
        get
        {
            if (connector == null)
                return 0;
            return connector["StatsTier0"]["critical"].asInt;
        }
    }

    public int accuracy
    {
        get { return connector["StatsTier0"]["accuracy"].asInt; }
    }

    public int combatPower
    {
        get { return connector["StatsTier1"]["combatPower"].asInt; }
    }

    public int tacticalPower
    {
        get { return connector["StatsTier1"]["tacticalPower"].asInt; }
    }

    public int magicPower
    {
        get { return connector["StatsTier1"]["magicPower"].asInt; }
    }

    /// <summary>
    /// Players use skillPower, and every other type falls back to enemyPower.
    /// </summary>
    public int skillPower
    {
        get
        {
            if (characterType == CharacterType.Player)
                return connector["StatsTier0"]["skillPower"].asInt;
            return connector["StatsTier0"]["enemyPower"].asInt;
        }
    }

    protected int enemyPower
    {
        get { return connector["StatsTier0"]["enemyPower"].asInt; }
    }

    /// <summary>
    /// brutality is a percentage added on top of 1, for example 30 gives 1.3.
    /// </summary>
    public float brutalityMultiplier
    {
        get { return 1f + connector["StatsTier0"]["brutality"].asFloat * 0.01f; }
    }

    public float crosshairPrecisionMultiplier
    {
        get { return connector["StatsTier0"]["crosshairPrecision"].asFloat * 0.01f; }
    }

    public int dodgeChance
    {
        get { return connector["StatsTier0"]["dodgeChance"].asInt; }
    }

    public float incomingHealingMultiplier
    {
        get { return connector["StatsTier0"]["incomingHealing"].asFloat * 0.01f; }
    }

    /// <summary>
    /// Clamped at zero, for example -150 gives 0 and 50 gives 0.5.
    /// </summary>
    public float aggroModifier
    {
        get { return Mathf.Max(0f, connector["StatsTier0"]["aggroModifier"].asFloat * 0.01f); }
    }

    /// <summary>
    /// Only the Slowed impairment changes speed. Its multiplier is taken as a raw factor, not a
    /// percentage, so 0.6 means 60 percent speed.
    /// </summary>
    public float encumberedSpeedMultiplier
    {
        get
        {
            if (pickedObject == null)
                return 1f;
            if (pickedObjectObjectController.myCarriedImpairment == ObjectController.CarryImpairment.Slowed)
                return connector["StatsTier0"]["encumbranceMultiplier"].asFloat;
            return 1f;
        }
    }

    /// <summary>
    /// In hundredths, for example 350 gives 3.5. applyMovement multiplies this by the frame delta
    /// time, so it acts as units per second.
    /// </summary>
    public float movementSpeed
    {
        get { return connector["StatsTier0"]["movementSpeed"].asFloat * 0.01f; }
    }

    public float actualWalkSpeed
    {
        get { return movementSpeed * encumberedSpeedMultiplier; }
    }

    /// <summary>
    /// liquidSpeedModifier is a raw factor, and encumbrance is not applied while swimming.
    /// </summary>
    public float actualSwimSpeed
    {
        get { return movementSpeed * connector["StatsTier0"]["liquidSpeedModifier"].asFloat; }
    }

    /// <summary>
    /// Chooses by _isCharacterSwimming, which manageSwim updates. Speed read before manageSwim runs
    /// in a frame uses the previous frame's state.
    /// </summary>
    public float currentSpeed
    {
        get
        {
            if (isCharacterSwimming)
                return actualSwimSpeed;
            return actualWalkSpeed;
        }
    }

    /// <summary>
    /// Only players have money. Others read 0, and their writes are ignored.
    /// </summary>
    public int money
    {
        get
        {
            if (characterType == CharacterType.Player)
                return PlayerController.globalSalami;
            return 0;
        }
        set
        {
            if (characterType == CharacterType.Player)
                PlayerController.globalSalami = value;
        }
    }

    /// <summary>
    /// Reports false while no gameplay instance is active.
    /// </summary>
    public bool gameStarted
    {
        get
        {
            if (GamePlayManager.Self.getGameplay() != null)
                return GamePlayManager.Self.getGameplay().gameStarted;
            return false;
        }
    }

    public virtual void startThrow()
    {
    }

    public virtual void throwObject()
    {
    }

    public void applyBeliefsThrowScripts(ThrowBehaviour thrownObject)
    {
        thrownObject.clearBeliefsThrowScriptEnd();
    }

    /// <summary>
    /// Records the room and registers this character there. A null room clears spawnRoom without
    /// registering anywhere.
    /// </summary>
    private void joinRoom(RoomBehaviour room)
    {
        spawnRoom = room;
        if (room != null)
            room.registerCharacter(this);
    }

    public void applyBeliefsOutStunnedScripts()
    {
    }

    protected float lastThrowDistance;

    protected Rigidbody rigidbody;

    public DamageReceiver damageReceiver;

    //Combat hook code
    public event OnHittingTarget onHittingTarget;
    public event OnSpecificEvent onKilledTarget;
    public event OnSpecificEvent onCritical;
    public event OnGenericCharacterEvent onSalamiPickup;

    public event OnGenericCharacterEvent onDogCoinsPickup;

    public event OnDamagePreProcessing onDamagePreProcessing;
    public event OnPickedItem onPickedItem;

    public event OnLiquidInteractionUpdate onLiquidInteractionUpdate;

    /// <summary>
    /// Plain delegate fields, not events, so outside code can assign or invoke them directly.
    /// onInitEnd is invoked once at the end of init and then cleared.
    /// </summary>
    public OnGenericCharacterEvent onHealthPointsChanged;
    public OnGenericCharacterEvent onManaPointsChanged;
    public OnCharacterInitEvent onInitEnd;

    public OnGenericCharacterEvent onDeath;

    public event OnGenericCharacterEvent onStunned;
    public event OnGenericCharacterEvent onUnstunned;

    public event OnEating onEating;

    /// <summary>
    /// Returns true only when an effect was present and recycled. Callers use this to play a splash
    /// exactly once when leaving liquid.
    /// </summary>
    public bool clearLiquidContactEffect()
    {
        if (currentLiquidContactEffect != null)
        {
            currentLiquidContactEffect.GetComponentInChildren<EffectRecycler>().recycleMe();
            currentLiquidContactEffect = null;
            return true;
        }
        return false;
        
    }

    public void sayGenericSorry()
    {
        // The integer Random.Range excludes its maximum, so this picks 1 or 2, giving keys like
        // Baloon_Sorry1.
        int soundNumber = UnityEngine.Random.Range(1, 3);
        myTalkBalloon=TalkBalloonBehaviour.create(CatalogManager.Self["Baloon_Sorry" + soundNumber.ToString()],
            characterPrefab.flyingNumbers, this);
    }

    public void sayGenericTaunt()
    {
        if (characterType==CharacterType.Trap)
            return;

        // Picks 1 through 7 for the laugh key. Traps returned above and never speak.
        int soundNumber = UnityEngine.Random.Range(1, 8);
        myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["Baloon_Laugh" + soundNumber.ToString()],
            characterPrefab.flyingNumbers, this);
    }

    public void sayPrivateTaunt()
    {
        // Picks 1 through 3. The key embeds this GameObject's name, for example
        // Baloon_<name>_Laugh2.
        int soundNumber = UnityEngine.Random.Range(1, 4);

        myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["Baloon_"+name+"_Laugh" + soundNumber.ToString()],
            characterPrefab.flyingNumbers, this);
    }

    /// <summary>
    /// Forwards to onHittingTarget subscribers. Any changes they make to outcome reach the caller
    /// through the ref.
    /// </summary>
    public void targetHittingEvent(CharacterController target, ref DamageOutcome outcome,
        DamageDealerTypes damageType)
    {
        if (onHittingTarget != null)
        {
            onHittingTarget(target, ref outcome, damageType);
        }
    }

    public void onPreProcessingDamageEvent(
        ref int impactPower, 
        ref string perksToApply, 
        ref string damagingElement,
        ref bool isCriticalHit,
        ref DamageDealer.HitFlags flags, 
        CharacterController target)
    {
        if (onDamagePreProcessing != null)
        {
            onDamagePreProcessing(ref impactPower,ref perksToApply,ref damagingElement,ref isCriticalHit,ref flags,target);
        }
    }

    /// <summary>
    /// Interact is always overwritten first. If DialogAllowed already holds the requested value,
    /// perks are recalculated and propagate is signalled at once. Otherwise the flag flips,
    /// membership in charsToStopInDialogs is updated, and propagate is sent only after the
    /// recalculation.
    /// </summary>
    [LogicEngineMethod(null, new string[] { "propagate" })]
    public void toggleDialogAllowance(bool dialogAllowed,bool interactive, LEBCallMethod.MessageCallback callback)
    {
        var dialogAllowedStat= connector.gameUnit.rpgUnit.objectStats["Action"]["DialogAllowed"];
        connector.gameUnit.rpgUnit.objectStats["Action"]["Interact"].asBool = interactive;

        if (dialogAllowedStat.asBool == dialogAllowed)
        {
            callback("propagate", null);
            connector.gameUnit.rpgUnit.recalcPerks();
            return;
        }

        dialogAllowedStat.asBool = dialogAllowed;

        if (dialogAllowed)
            GamePlayManager.charsToStopInDialogs.Remove(this);
        else
        {
            GamePlayManager.charsToStopInDialogs.Add(this);

            if (characterType != CharacterType.Player)
            {
                // This cast assumes every non-player reaching this branch is an NPCController,
                // including traps and bosses.
                NPCController npc = (NPCController) this;
                npc.targetingBehaviour.wakeUpNpc();
            }
        }

        connector.gameUnit.rpgUnit.recalcPerks();
        callback("propagate", null);
    }

    public void pickedSalami()
    {
        if (onSalamiPickup != null)
            onSalamiPickup();
    }

    public void pickedDogCoins()
    {
        if (onDogCoinsPickup != null)
            onDogCoinsPickup();
    }

    public void onCriticalEvent(CharacterController target)
    {
        if (onCritical != null)
        {
            onCritical(target);
        }
    }

    public void onKilledTargetEvent(CharacterController target)
    {
        if (onKilledTarget != null)
        {
            onKilledTarget(target);
        }
    }

    /// <summary>
    /// Returns 0 for a tile material whose element harms this character and 1 for all others, so a
    /// caller weighting by it gets zero weight for harmful materials.
    /// </summary>
    public float getMaterialWeightMul(int material)
    {
        var rpgUnit = TilesMaterialManager.getMaterialRpgUnit(material);
        if (damageReceiver.isElementContactHarmful(rpgUnit.computedStats["Material"]["element"].asString))
            return 0f;
        return 1f;
    }


    

    /// <summary>
    /// Facing right is encoded as a negative local x scale. The result therefore depends on the
    /// sign setLookDirection derives from originalXScale.
    /// </summary>
    public bool isFacingRight()
    {
        return transform.localScale.x < 0;
    }

    /// <summary>
    /// Spawns the Warning prefab for the given color slightly behind the flying-numbers anchor.
    /// Multiplying the x scale by its own sign gives its absolute value, which is then made
    /// positive when facing right and negative otherwise.
    /// </summary>
    protected void showWarning(string color)
    {
        
        var warningFx = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Warning" + color,
           characterPrefab.flyingNumbers.position + new Vector3(0, 0, 0.1f), Quaternion.identity).gameObject;
        var warningXScale = warningFx.transform.localScale.x*Mathf.Sign(warningFx.transform.localScale.x);

        if(isFacingRight())
            warningFx.transform.localScale = new Vector3(warningXScale, warningFx.transform.localScale.y, warningFx.transform.localScale.z);
        else
            warningFx.transform.localScale = new Vector3(-warningXScale,warningFx.transform.localScale.y, warningFx.transform.localScale.z);
    }

    /// <summary>
    /// Computed once and cached, using 0 as the "not yet computed" marker. For example, a box width
    /// of 2 with sizeMultiplier 1 gives 2 x 1 x 0.35 = 0.7. If the product is itself 0, it is
    /// recomputed on every read.
    /// </summary>
    public float collisionSize
    {
        get
        {
            if (_collisionSize == 0)
            {
                _collisionSize = ((BoxCollider)characterPrefab.characterCollider).size.x*
                                 characterPrefab.sizeMultiplier*0.35f;
            }
            return _collisionSize;
        }
    }
    /// <summary>
    /// Cleared in _Update and set by manageFloorDamage, so it tells whether floor damage was
    /// processed in the current frame.
    /// </summary>
    protected bool managedFloorDamageThisFrame;
	protected float floorTickTimeGap;

    /// <summary>
    /// Resets the per-frame speed and the floor-damage flag before derived update code runs, then
    /// refreshes the looping state of the particle systems.
    /// </summary>
    protected override void _Update()
    {
        _currentFrameSpeed = Vector2.zero;
        managedFloorDamageThisFrame = false;
        updateParticleEffects();
    }

    /// <summary>
    /// Runs even while paused and turns the walk effect off, so it does not keep playing during a
    /// pause.
    /// </summary>
    protected override void _alwaysUpdate()
    {
        if (GamePlayManager.gamePaused)
            characterPrefab.setWalkEffect(0);
    }

    /// <summary>
    /// Spawns the named effect prefab as a child at unit scale and stores, through the ref, the
    /// first ParticleSystem in its hierarchy.
    /// </summary>
    private void setupParticleEffect(string name, ref ParticleSystem particle)
    {
        var effect = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + name, transform.position, Quaternion.identity).gameObject;
        effect.transform.parent = transform;
        effect.transform.localScale = Vector3.one;
        particle = effect.GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Skipped when the editor GUI exists. updateParticleEffects has the same guard, so the
    /// particle fields are read only when they were created.
    /// </summary>
    private void setupParticleEffects()
    {
        if (EditorGui.Self != null)
            return;

        setupParticleEffect("PlayerManaRegen", ref manaRegenParticles);
        setupParticleEffect("PlayerHpRegen", ref hpRegenParticles);
        setupParticleEffect("PlayerEgoBoost", ref egoBoostParticles);
        setupParticleEffect("PlayerFireDrip", ref fireDripParticles);
        setupParticleEffect("PlayerSlimeDrip", ref slimeDripParticles);
        setupParticleEffect("PlayerMudDrip", ref mudDripParticles);
    }

    /// <summary>
    /// A positive counter starts the system if it is idle and keeps it looping. At zero only
    /// looping is turned off, so the current cycle finishes instead of cutting off abruptly.
    /// </summary>
    private void updateParticleEffect(int counter, ParticleSystem particle)
    {
        if (counter > 0)
        {
            if (!particle.isPlaying)
                particle.Play();
            particle.loop = true;
        }
        else
            particle.loop = false;
    }

    private void updateParticleEffects()
    {
        if (EditorGui.Self != null)
            return;

        updateParticleEffect(manaRegenActiveCounter, manaRegenParticles);
        updateParticleEffect(hpRegenActiveCounter, hpRegenParticles);
        updateParticleEffect(egoBoostActiveCounter, egoBoostParticles);
        updateParticleEffect(fireDripActiveCounter, fireDripParticles);
        updateParticleEffect(slimeDripActiveCounter, slimeDripParticles);
        updateParticleEffect(mudDripActiveCounter, mudDripParticles);
    }
    
    
    /// <summary>
    /// Order matters. Pool hooks and component lookups come first, then particles, the damage
    /// receiver, the flash parts, the original scale and the direction table. Equip handlers are
    /// subscribed next, and only then are the room, starting perks, belief perks and starting
    /// equipment applied. HP is refilled after the final perk recalculation, so the refill follows
    /// the recalculated stats.
    /// </summary>
    protected void init()
    {
        PooledObjectControllerBehaviour pooledObjectController = GetComponent<PooledObjectControllerBehaviour>();
        pooledObjectController.onActivation += onObjectActivated;
        pooledObjectController.onDeactivation += onObjectDeactivated;

        setUpConnectors();
        setupParticleEffects();

        // A damage receiver already assigned is kept as is. Otherwise an existing component is
        // initialized, or a Character receiver is added to the GameObject.
        if (damageReceiver == null)
        {
            damageReceiver = GetComponent<DamageReceiver>();

            if (damageReceiver != null)
            {
                damageReceiver.init();
            }
            else
            {
                damageReceiver = DamageReceiver.addDamageReceiver(gameObject, DamageReceiver.DamageReceiverTypes.Character);
            }

            // Computed only on the path where the receiver was missing, from the collider box size
            // and the local scale via UtilityMethods.EinsteinSum.
            if(characterPrefab.characterCollider!=null)
                realColliderSize = UtilityMethods.EinsteinSum((characterPrefab.characterCollider as BoxCollider).size, transform.localScale, true);
        }


        if ( customPartsToFlash==null)
            customPartsToFlash = GetComponent<CustomPartsToFlash>();


        // Captured here for setLookDirection, setDirectionToFaceTarget and the scale restore on
        // deactivation, which all rebuild the x scale from this magnitude.
        originalXScale = transform.localScale.x;
        scaleManager = GetComponent<PerspectiveScaleFixer>();
        // Index 0 means zero speed, 1 positive and 2 negative. For example, x > 0 with y < 0 reads
        // directions[1,2] = 4, and standing still reads directions[0,0] = 0.
        directions = new int[3, 3];
        directions[0, 0] = 0;
        directions[0, 1] = 1;
        directions[1, 1] = 2;
        directions[1, 0] = 3;
        directions[1, 2] = 4;
        directions[0, 2] = 5;
        directions[2, 2] = 6;
        directions[2, 0] = 7;
        directions[2, 1] = 8;


        // For the Equipment container, the item's preset is registered, its perks are attached and
        // its set is counted. An item without EquipmentBehaviour only refreshes the preset, and an
        // EquipmentItem also becomes the handheld action. Every equipped unit, from any container,
        // is then hidden and parented to this character.
        connector.gameUnit.rpgUnit.onEquipItem += delegate(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit, InventorySlotContainer.EquipConfirmDelegate confirmDelegate, InventorySlotContainer.EquipAnimationEndDelegate animEndDelegate, InventorySlotContainer.OtherSlotEquipAnimationEndDelegate otherSlotEquipAnimEndDelegate)
        {
            if (cnt.containerName == "Equipment")
            {
                EquipmentBehaviour myEquipment=equippedUnit.gameObject.GetComponent<EquipmentBehaviour>();
                if (myEquipment!=null)
                {
                    characterPreset.addEquipmentPreset(equippedUnit.gameUnitID,myEquipment.preset);
                    myEquipment.attachPerks(this);
                    attachSetItem(myEquipment);
                }
                else
                {
                    characterPreset.refresh();
                }

                if (equippedUnit.isTagged("EquipmentItem"))
                {

                    this.handheldItemActionHandler = equippedUnit.gameObject.GetComponent<EquipmentBehaviour>().getAction();
                    if (this.handheldItemActionHandler != null)
                    {
                        this.handheldItemActionHandler.initAction(this, true);
                    }
                }

            }

			equippedUnit.gameObject.SetActive(false);
            SceneManager.Self.ParentTo(equippedUnit.connector, this.gameObject);
            
        };
        // Called only after the handler above is attached to onEquipItem.
        connector.gameUnit.rpgUnit.initOnEquipCallback();

        // Returns early when the unit has no connector. For the Equipment container it undoes the
        // equip handler's preset, perk, set and handheld-action changes, then reactivates and
        // unparents the object if it still exists.
        connector.gameUnit.rpgUnit.onUnequipItem += delegate(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit, InventorySlotContainer.UnequipConfirmDelegate confirmDelegate, InventorySlotContainer.UnequipAnimationEndDelegate animEndDelegate, InventorySlotContainer.OtherSlotUnequipAnimationEndDelegate otherSlotUnequipAnimEndDelegate)
        {
            if (equippedUnit.connector == null)
                return;

            if (cnt.containerName == "Equipment")
            {
                if (equippedUnit.gameObject == null)
                    return;
                characterPreset.removeEquipmentPreset(equippedUnit.gameUnitID);
                EquipmentBehaviour myEquipment = equippedUnit.gameObject.GetComponent<EquipmentBehaviour>();
                if (myEquipment != null){
                    myEquipment.detachPerks(this);
                    detachSetItem(myEquipment);
                }

                if (equippedUnit.isTagged("EquipmentItem"))
                {
                    this.handheldItemActionHandler = null;
                }
            }

            if (equippedUnit.gameObject != null)
            {
                equippedUnit.gameObject.SetActive(true);
                SceneManager.Self.unparentObject(equippedUnit.connector);
            }
            
        };

        

        // Everything below needs SceneManager. The first RoomBehaviour under the root scene prefab
        // becomes spawnRoom and registers this character.
        if(SceneManager.Self!=null)
        {
			ScenePrefab currentScene=SceneManager.Self.GetRootScenePrefab (transform);

	        if (currentScene != null) {
		        RoomBehaviour rb = currentScene.GetComponentInChildren<RoomBehaviour> ();
		        if (rb != null) {
			        spawnRoom = rb;
			        rb.registerCharacter (this);
		        }
	        }

            applyStartingPerks();

            // Belief perks apply to players only. applyBeliefsPerks also skips the world map and
            // the arena.
            if(characterType==CharacterType.Player)
                applyBeliefsPerks();

			 setupStartingEquipment();

            // A one-shot hook: it is cleared after the call, so a later init does not run the same
            // handlers again.
            if (onInitEnd != null)
            {
                onInitEnd(this);
                onInitEnd = null;
            }

            // Recalculates perks after starting perks, beliefs and equipment are all in place,
            // then fills currentHP.
            connector.gameUnit.rpgUnit.recalcPerks(true);
            connector.gameUnit.refillPooledStatToMax("currentHP");
        }
    }

    /// <summary>
    /// itemSet has the form "name#count", for example "Wolf#3". Each equipped Wolf item raises the
    /// Wolf count, and set_Wolf is applied once the count reaches 3, then again for each further
    /// Wolf item. A value with no '#' or a non-numeric count throws.
    /// </summary>
    public void attachSetItem(EquipmentBehaviour item)
    {
        if (item.itemSet.IsNullOrEmpty())
            return;

        var itemSetWithNumber = item.itemSet.Split(new[] { "#" }, StringSplitOptions.None);
        var requiredSetNumber = int.Parse(itemSetWithNumber[1]);

        if (!equippedSetItems.ContainsKey(itemSetWithNumber[0]))
        {
            equippedSetItems.Add(itemSetWithNumber[0],0);
        }

        equippedSetItems[itemSetWithNumber[0]]++;
        if (equippedSetItems[itemSetWithNumber[0]] >= requiredSetNumber)
        {
            applyPerk("set_"+itemSetWithNumber[0], this);
        }

    }

    /// <summary>
    /// The set must already have a count, which attachSetItem creates. Taking one item of "Wolf#3"
    /// off while 3 are equipped leaves 2, which is below 3, so set_Wolf is removed.
    /// </summary>
    public void detachSetItem(EquipmentBehaviour item)
    {
        if (item.itemSet.IsNullOrEmpty())
            return;

        var itemSetWithNumber = item.itemSet.Split(new[] { "#" }, StringSplitOptions.None);
        var requiredSetNumber = int.Parse(itemSetWithNumber[1]);
        
        equippedSetItems[itemSetWithNumber[0]]--;
        if (equippedSetItems[itemSetWithNumber[0]] < requiredSetNumber)
        {
            removePerk("set_" + itemSetWithNumber[0],this);
        }
    }

    /// <summary>
    /// characterPrefab doubles as the "already resolved" marker, so only the first call looks up
    /// the sibling components. It also links objectController back to this controller.
    /// </summary>
    public void setUpConnectors()
    {
		if (characterPrefab == null)
        {
			characterPrefab = GetComponent<CharacterPrefab>();
			rigidbody = GetComponent<Rigidbody>();
			flyingNumbersQueueManager = GetComponent<FlyingNumbersQueueManager>();
			characterPreset = GetComponent<CharacterPreset>();
            anim =  characterPrefab.puppetAnimator;
			spawner = GetComponent<GenericSpawner> ();
			objectController = GetComponent<ObjectController> ();
            if (objectController != null)
            {
                objectController.characterController = this;
            }
			bossEncounterBehaviour = GetComponent<BossEncounterBehaviour> ();
		}
	}

    private GenericSpawner spawner;

    protected bool fogOfWar;

    /// <summary>
    /// Resolves components first, so it works even before init. It then disables connector and
    /// objectController and puts the preset into fog mode. disableFogOfWar reverses each step.
    /// </summary>
    public void enableFogOfWar()
    {
        fogOfWar = true;
        setUpConnectors ();

        connector.enabled = false;
        if (objectController != null)
			objectController.enabled = false;

        if (characterPreset != null)
			characterPreset.enableFog ();
	}

    public void disableFogOfWar()
    {
        fogOfWar = false;
        setUpConnectors ();

        connector.enabled = true;
        if (objectController != null)
			objectController.enabled = true;

        if (characterPreset != null)
			characterPreset.disableFog ();
	}



    /// <summary>
    /// Written by move and reset to zero in _Update. x and y hold the horizontal and depth input of
    /// the frame.
    /// </summary>
    private Vector2 _currentFrameSpeed= Vector2.zero;

    //x and y are local coordinates
    public Vector2 currentFrameSpeed
    {
        get
        {
            return _currentFrameSpeed;
        }
    }

    /// <summary>
    /// lockXp blocks motion toward negative x and lockXn toward positive x, and lockZp and lockZn
    /// do the same on z. They apply to moveVector in applyMovement and to the rigidbody velocity
    /// while flying.
    /// </summary>
    public bool lockZp, lockZn, lockXp, lockXn;

    /// <summary>
    /// Set by applyMovement when even its retry finds the current spot unstandable. While set, move
    /// returns early, force writes are dropped and moveVector is kept as it was.
    /// </summary>
    private bool walkLockPosition;

    private Vector3 moveVector;

    private float oldCarryWeight;

	/// <summary>
	/// Static scratch vectors shared by all characters and overwritten by every probe. They are
	/// meaningful only right after the call that filled them.
	/// </summary>
	private static Vector3 escapeDirection=Vector3.zero,fallDirection=Vector3.zero;

    /// <summary>
    /// Does not move the transform. It records the direction and the override flag for
    /// applyMovement and updates the walk animation and facing. With stopTime pending, the input is
    /// zeroed but still recorded.
    /// </summary>
    public void move(float xSpeed, float ySpeed, bool eightDirections = false ,bool overrideSpeed=false)
    {

		if (characterPrefab.immovable)
			return;
		if (walkLockPosition)
			return;
		if (stopTime > 0)
        {
            xSpeed = ySpeed = 0;
        }



        // The walk animation only starts when either axis exceeds 0.01. walkDirection is the sign
        // of x speed times the x scale before this frame's flip.
        if (Mathf.Abs(xSpeed) > 0.01f || Mathf.Abs(ySpeed) > 0.01f)
        {
			if (!characterPrefab.immovable)
                animatorSetFloat("walkDirection", Mathf.Sign(xSpeed * transform.localScale.x));
            anim_walking = true;
        }


        setLookDirection(xSpeed);

        _currentFrameSpeed=new Vector2(xSpeed, ySpeed);
        setNextDirection(new Vector3(xSpeed, 0, ySpeed),overrideSpeed);

        // The last look direction changes only for input above 0.2 squared magnitude. For example,
        // (0.3,0,0.3) gives 0.18 and keeps the old direction.
        if (dirVector.sqrMagnitude > 0.2f)
            lastLookedDirection = dirVector.normalized;
    }


    private void setNextDirection(Vector3 nextDirection, bool overrideSpeed)
    {
        dirVector = nextDirection;
        overrideSpeedFlag = overrideSpeed;
    }

    private void clearDirection()
    {
        dirVector = Vector3.zero;
        overrideSpeedFlag = false;
    }

    /// <summary>
    /// Zero x speed keeps the current facing. Otherwise the x scale takes the sign of xSpeed times
    /// the original scale.
    /// </summary>
    public virtual void setLookDirection(float xSpeed)
    {
        if (xSpeed != 0)
            transform.localScale = new Vector3(Mathf.Sign(xSpeed) * originalXScale, transform.localScale.y, transform.localScale.z);
    }

    /// <summary>
    /// Mathf.Sign returns 1 for 0, so a target at exactly the same x gives the same facing as a
    /// target to the right.
    /// </summary>
    public void setDirectionToFaceTarget(Vector3 targetPosition)
    {
        if(!characterPrefab.immovable)
        {
            float xSpeed = targetPosition.x - transform.position.x;

            transform.localScale = new Vector3(Mathf.Sign(xSpeed)* originalXScale, transform.localScale.y, transform.localScale.z);
        }
    }

    /// <summary>
    /// Needs the table built in init. For example, (1, -1) gives indices (1, 2) and code 4, and (0,
    /// 0) gives 0.
    /// </summary>
    public int getDirection(float xSpeed, float ySpeed)
    {

        int xDirection = 0;
        int yDirection = 0;

        if (xSpeed > 0)
            xDirection = 1;
        if (xSpeed < 0)
            xDirection = 2;

        if (ySpeed > 0)
            yDirection = 1;
        if (ySpeed < 0)
            yDirection = 2;

        return directions[xDirection, yDirection];
    }



    /// <summary>
    /// Flattens and reverses the travel direction and expresses it in the frame of the flattened
    /// face normal. Depending on which side it points, the normal is turned 90 degrees one way or
    /// the other about Y, giving a direction along the wall. A direction within 0.01 of straight on
    /// gives zero.
    /// </summary>
    private static Vector3 computeEscapeDirection(Vector3 direction, Vector3 faceNormal)
    {
        direction.y =0f;
		direction = -direction;
		faceNormal.y = 0f;
        Quaternion rot = Quaternion.LookRotation(faceNormal);
        

        direction = Quaternion.Inverse(rot) * direction;
        if (direction.x < -0.01f)
            return Quaternion.Euler(0, 90, 0) * faceNormal;
        else if (direction.x > 0.01f)
            return Quaternion.Euler(0, -90, 0) * faceNormal;

		return Vector3.zero;
    }

	/// <summary>
	/// Probes the origin plus four diagonal offsets, (±1,0,±0.5), scaled by 0.45, 0.5, 0.75 and 1
	/// times collisionSize. With size 0.7, the outermost probe sits at (0.7,0,0.35) from the
	/// origin. The chain stops at the first failure, so the static escape and fall directions come
	/// from that probe.
	/// </summary>
	public static bool checkPosition(Vector3 origin, float collisionSize)
	{
		return checkPosCollisions (origin, origin,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (1, 0, 0.5f) * collisionSize * 0.45f, origin + new Vector3 (1, 0, 0.5f) * collisionSize * 0.45f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, 0.5f) * collisionSize * 0.45f, origin + new Vector3 (-1, 0, 0.5f) * collisionSize * 0.45f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (1, 0, -0.5f) * collisionSize * 0.45f, origin + new Vector3 (1, 0, -0.5f) * collisionSize * 0.45f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, -0.5f) * collisionSize * 0.45f, origin + new Vector3 (-1, 0, -0.5f) * collisionSize * 0.45f,out escapeDirection,out fallDirection)


		&& checkPosCollisions (origin + new Vector3 (1, 0, 0.5f) * collisionSize * 0.5f, origin + new Vector3 (1, 0, 0.5f) * collisionSize * 0.5f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, 0.5f) * collisionSize * 0.5f, origin + new Vector3 (-1, 0, 0.5f) * collisionSize * 0.5f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (1, 0, -0.5f) * collisionSize * 0.5f, origin + new Vector3 (1, 0, -0.5f) * collisionSize * 0.5f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, -0.5f) * collisionSize * 0.5f, origin + new Vector3 (-1, 0, -0.5f) * collisionSize * 0.5f,out escapeDirection,out fallDirection)


		&& checkPosCollisions (origin + new Vector3 (1, 0, 0.5f) * collisionSize * 0.75f, origin + new Vector3 (1, 0, 0.5f) * collisionSize * 0.75f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, 0.5f) * collisionSize * 0.75f, origin + new Vector3 (-1, 0, 0.5f) * collisionSize * 0.75f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (1, 0, -0.5f) * collisionSize * 0.75f, origin + new Vector3 (1, 0, -0.5f) * collisionSize * 0.75f,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, -0.5f) * collisionSize * 0.75f, origin + new Vector3 (-1, 0, -0.5f) * collisionSize * 0.75f,out escapeDirection,out fallDirection)

		&& checkPosCollisions (origin + new Vector3 (1, 0, 0.5f) * collisionSize, origin + new Vector3 (1, 0, 0.5f) * collisionSize,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, 0.5f) * collisionSize, origin + new Vector3 (-1, 0, 0.5f) * collisionSize,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (1, 0, -0.5f) * collisionSize, origin + new Vector3 (1, 0, -0.5f) * collisionSize,out escapeDirection,out fallDirection)
		&& checkPosCollisions (origin + new Vector3 (-1, 0, -0.5f) * collisionSize, origin + new Vector3 (-1, 0, -0.5f) * collisionSize,out escapeDirection,out fallDirection);
	}

    /// <summary>
    /// Casts down from 3 units above both points, over 16 units, against the movement mask. A miss
    /// under either point fails with zero directions. A horizontal cast from 0.4 above the original
    /// ground toward the target, 1.1 times the gap long, fails the move on a surface at or beyond
    /// maxWalkAngle, for example a 60 degree face when the limit is 45.
    /// </summary>
    public static bool checkPosCollisions(Vector3 pos,Vector3 original,out Vector3 escapeDirection,out Vector3 fallDirection)
    {
        
	    float originOffset = 3;
        RaycastHit hitOriginal;
		RaycastHit hit;

        if (Physics.Raycast(original + Vector3.up * originOffset, Vector3.down, out hitOriginal, 16,
            (int) GameOptions.Self.characterMovementMask))	
        {
	        if (Physics.Raycast(pos + Vector3.up*originOffset, Vector3.down, out hit, 16,
		        (int) GameOptions.Self.characterMovementMask))
	        {

				// The direction from the original ground point to the target ground point, used to
				// choose which way along the wall to escape.
				Vector3 hitDistanceDir = (hit.point - hitOriginal.point).normalized;


			    Vector3 dif = new Vector3(hit.point.x - hitOriginal.point.x, 0, hit.point.z - hitOriginal.point.z);

				if (Physics.Raycast (hitOriginal.point + Vector3.up * 0.4f, dif.normalized, out hit,
					dif.magnitude * 1.1f ,(int) GameOptions.Self.characterMovementMask)) 
				{
					if (Vector3.Angle (hit.normal, Vector3.up) >= GameOptions.Self.maxWalkAngle) 
					{
						Debug.DrawRay (hit.point, hit.normal, Color.magenta);

							escapeDirection = computeEscapeDirection (hitDistanceDir, hit.normal);
							fallDirection = escapeDirection;




						return false;
				    }
			    }

				// Passes when the point of the last hit lies more than 0.01 below the original
				// ground or its normal is within the walk angle. Otherwise it fails, escaping
				// along the surface and falling along its normal.
				if (hit.point.y < hitOriginal.point.y - 0.01f || Vector3.Angle (hit.normal, Vector3.up) < GameOptions.Self.maxWalkAngle)
				{
				escapeDirection = Vector3.zero;
				fallDirection = Vector3.zero;
		        return true;
				}
				escapeDirection = computeEscapeDirection (hitDistanceDir, hit.normal);
		        fallDirection =  hit.normal.normalized;
				return false;
	        }
        }
	    escapeDirection= Vector3.zero;
	    fallDirection = Vector3.zero;
	    return false;

    }

    /// <summary>
    /// Velocity comes from dirVector times speed, is replaced by any remaining force, and is
    /// replaced again by the raw dirVector when the override flag is set. A character standing on
    /// bad ground is pushed along the fall direction, the target is probed, and the transform moves
    /// toward the ground under it. On failure there is one retry along the escape direction.
    /// </summary>
    public bool applyMovement(bool second = false)
    {

		if (characterPrefab.immovable)
			return false;

	    // The ground ray under the target starts this many units above it.
	    float heightByThisDistance = 7;

        if(!walkLockPosition)
		    moveVector = dirVector * currentSpeed;

		if (!walkLockPosition)
		{
			// Any nonzero force, within its 0.25 s fade, replaces walking entirely.
			if (force.magnitude > 0)
			{
				moveVector = force;
			}
		}
		// With the override flag, dirVector is used as a ready-made velocity, even over a pending
		// force.
		if (overrideSpeedFlag)
            moveVector = dirVector;


        Vector3 origin = transform.position;

		escapeDirection= Vector3.zero;
		fallDirection = Vector3.zero;
		float fallSpeed = 1.7f;

		if (!freeMovement)
		{
			// The fall direction read next is the one left by the first failing probe in
			// checkPosition.
			if (!checkPosition(origin, collisionSize))
			{
				if (!second)
				{
					// A unit fall direction gives a push of 1.7 x 4 = 6.8 units per second. The
					// escape direction is set to match, so a blocked target retries the same way.
					moveVector = fallDirection * fallSpeed;

					escapeDirection = fallDirection;
					moveVector *= 4;
				}
                else
					walkLockPosition = true;
			}
			else
				walkLockPosition = false;
        }
        else
			walkLockPosition = false;
        
        // Lets the camera check the player's position against its bounds, passing
        // warpWarningTimer, before the axis locks trim the motion.
        if(CameraController.Self!=null&&(this as PlayerController)!=null)
            CameraController.Self.checkPlayersCameraBounds(this as PlayerController,warpWarningTimer);

        // For example, with lockXp set, (-2,0,1) becomes (0,0,1), while (2,0,1) passes unchanged.
        if (moveVector.x < 0 && lockXp || moveVector.x > 0 && lockXn)
            moveVector = new Vector3(0, moveVector.y, moveVector.z);
        if (moveVector.z < 0 && lockZp || moveVector.z > 0 && lockZn)
            moveVector = new Vector3(moveVector.x, moveVector.y, 0);

        Vector3 finalPosition = origin + moveVector * EvilTimer.deltaTime();


        bool motionApplied = false;

        // Locked or free movement skips every probe. Otherwise the centre and four corners at full
        // collisionSize are compared with the same corners at the current position, so a ledge
        // under any corner blocks the step.
        if (walkLockPosition||freeMovement|| checkPosCollisions (finalPosition, origin,out escapeDirection,out fallDirection)
        && checkPosCollisions (finalPosition + new Vector3 (1, 0, 0.5f) * collisionSize, origin + new Vector3 (1, 0, 0.5f) * collisionSize,out escapeDirection,out fallDirection)
		&& checkPosCollisions (finalPosition + new Vector3 (-1, 0, 0.5f) * collisionSize, origin + new Vector3 (-1, 0, 0.5f) * collisionSize,out escapeDirection,out fallDirection)
		&& checkPosCollisions (finalPosition + new Vector3 (1, 0, -0.5f) * collisionSize, origin + new Vector3 (1, 0, -0.5f) * collisionSize,out escapeDirection,out fallDirection)
		&& checkPosCollisions (finalPosition + new Vector3 (-1, 0, -0.5f) * collisionSize, origin + new Vector3 (-1, 0, -0.5f) * collisionSize,out escapeDirection,out fallDirection))
        {
	        RaycastHit hit;
            // The liquid layer is added to the mask, so the ray can stop on a liquid surface as
            // well as on solid ground.
            if (Physics.Raycast(finalPosition + Vector3.up*heightByThisDistance , Vector3.down, out hit, 100, (int)GameOptions.Self.characterMovementMask | 1 << GameOptions.liquidLayer))
            {

				if (hit.collider.gameObject.layer == GameOptions.liquidLayer) {
					var tile = TileMap3dManager.Self.getTileFromCollider (hit.collider);

					// On a liquid tile whose element, as recorded by manageSwim, cannot be walked
					// on, a second ray ignores liquid so the character heads for the bed beneath.
					if (tile != null && !damageReceiver.isElementWalkable (lastLiquidTileElement)) {
						if (Physics.Raycast (finalPosition + Vector3.up * heightByThisDistance, Vector3.down, out hit, 100,(int) GameOptions.Self.characterMovementMask)) {
							// Steps |moveVector| x dt toward the ground point, then eases y toward
							// that point at 1.7 units per second. For example, speed 3 and dt 0.02
							// give a 0.06 step.
							Vector3 nextPos = origin + (hit.point - origin).normalized * (moveVector.magnitude * EvilTimer.timers [0].deltaTime);
							nextPos.y = Mathf.MoveTowards (nextPos.y, hit.point.y, EvilTimer.timers [0].deltaTime * fallSpeed);
							transform.position = nextPos;
							motionApplied = true;
						}
					}
				}

                if (!motionApplied)
                {
	                Vector3 nextPos = origin + (hit.point - origin).normalized* moveVector.magnitude * EvilTimer.timers[0].deltaTime;
					nextPos.y = Mathf.MoveTowards (nextPos.y , hit.point.y ,EvilTimer.timers [0].deltaTime * fallSpeed);
		            transform.position = nextPos;
	                motionApplied = true;
                }
            }
        }


        if (!motionApplied)
        {
          


            // The retry uses the escape direction without the override flag, so it is scaled by
            // speed. Its result is not returned, and this call reports false even if the retry
            // moved.
            if (!second)
            {
                setNextDirection(escapeDirection, false);

                Debug.DrawRay(this.transform.position + Vector3.up, escapeDirection, Color.red);

                applyMovement(true);
                return false;
            }
            else
            {
                // While locked, the recorded direction is kept. Otherwise the direction and
                // velocity are cleared so the next frame starts idle.
                if (!walkLockPosition)
                {
                    clearDirection();

                    moveVector = Vector3.zero;

                }
				return false;
            }
        }


        // The walk effect follows the velocity of the pass that moved the transform.
        if (moveVector.sqrMagnitude > 0)
            characterPrefab.setWalkEffect(currentSpeed);
        else
            characterPrefab.setWalkEffect(0);

        return true;

    }


    protected void fall()
    {
        
        animatorSetTrigger("fall");
    }

    /// <summary>
    /// Runs once per frame. Countdowns may end slightly below zero, and carryWeight goes to the
    /// animator only when it changes. A flying character gets a solid collider, camera bounds, axis
    /// locks on velocity and no spin, and returns before the grounded reset. Grounded characters
    /// get a trigger collider and a kinematic rigidbody.
    /// </summary>
    protected void updateCharacterController()
    {



        if (stopTime > 0)
            stopTime -= EvilTimer.timers[0].deltaTime;

        if (interactionStopTime > 0)
            interactionStopTime -= EvilTimer.timers[0].deltaTime;

        if (anim != null)
        {
            // 0 means empty hands, 1 an unimpaired carry and 2 a slowed carry. Other impairment
            // values leave 0.
            float carryWeightValue = 0f;

            if (pickedObject != null)
            {
                switch(pickedObjectObjectController.myCarriedImpairment)
                {
                    case ObjectController.CarryImpairment.None:
                        carryWeightValue = 1f;
                        break;
                    case ObjectController.CarryImpairment.Slowed:
                        carryWeightValue = 2f;
						break;
                }

            }
            // oldCarryWeight starts at 0, so nothing is sent until something is first carried.
            if (oldCarryWeight != carryWeightValue)
            {
                animatorSetFloat("carryWeight", carryWeightValue);
                oldCarryWeight = carryWeightValue;
            }
        }

        if (flying)
        {
            if (characterPrefab.characterCollider.isTrigger)
                characterPrefab.characterCollider.isTrigger = false;

            if(CameraController.Self!=null&&GetComponent<PlayerController>() != null)
                CameraController.Self.checkPlayersCameraBounds(GetComponent<PlayerController>(), null);

            if (rigidbody.velocity.x < 0 && lockXp || rigidbody.velocity.x > 0 && lockXn)
                rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, rigidbody.velocity.z);
            if (rigidbody.velocity.z < 0 && lockZp || rigidbody.velocity.z > 0 && lockZn)
                rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, 0);

            rigidbody.angularVelocity = Vector3.zero;

            return;
        }
        else if(characterPrefab.characterCollider != null && !characterPrefab.characterCollider.isTrigger)
            characterPrefab.characterCollider.isTrigger = true;

        if (!rigidbody.isKinematic)
            rigidbody.isKinematic = true;
        
    }

    public bool isCharacterSwimming
    {
        get { return _isCharacterSwimming; }
    }

    protected bool _isCharacterSwimming;
    public GameObject currentLiquidContactEffect;

    public string lastLiquidTileElement;
    /// <summary>
    /// Updates swimming state from the liquid tile under the character each frame. With
    /// swimDisabled, the contact effect is removed with a splash and nothing else happens. Shallow
    /// or walkable liquid keeps the character walking with its shadow. Deep non-walkable liquid
    /// starts swimming, drops any carried object, hides the shadow and applies floor damage.
    /// Leaving liquid removes the contact effect silently.
    /// </summary>
    protected void manageSwim(bool swimDisabled = false)
    {
        if(objectController==null)
            return;
        if (characterPrefab.immovable)
            return;

        Vector3 posWherePrefabParent;
        float liquidDepth = getLiquidDepth(out posWherePrefabParent);
        
        if (swimDisabled)
        {
            if (clearLiquidContactEffect())
            {
                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + lastLiquidTileElement + "Splash",posWherePrefabParent);
                EvilAudioManager.Self.PlaySFX3D("3DSOUND",lastLiquidTileElement+"Splash",transform,EvilAudioManager.LoopType.NoLoop);
                
            }
            return;
        }

        if (currentLiquidContactEffect!=null)
        {
            // Uses the same offset as when the effect is created, so it stays with the character.
            currentLiquidContactEffect.transform.position = posWherePrefabParent + new Vector3(0, 0.02f, 0.1f);
        }

        var tl = TileMap3dManager.Self.getTopTile(transform.position.x, transform.position.z);
        // Compared case-insensitively. Flying or carried characters are treated as off the liquid.
        if (tl != null && tl.type.ToLower() == "liquid" && !flying && objectController.myPicker==null)
        {

            var rpgUnit = TilesMaterialManager.getMaterialRpgUnit(tl.material);
            lastLiquidTileElement = rpgUnit.computedStats["Material"]["element"].asString;

            // Depth under 0.4 counts as shallow, for example 0.3 is shallow and 0.5 is deep.
            bool shallow = liquidDepth < 0.4f;
           
            var walkable = damageReceiver.isElementWalkable(lastLiquidTileElement);


            if(onLiquidInteractionUpdate!=null)
                onLiquidInteractionUpdate(EvilTimer.deltaTime(), lastLiquidTileElement, shallow, walkable);

            if (shallow)
            {
                if (clearLiquidContactEffect())
                {
                    
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + lastLiquidTileElement + "Splash", posWherePrefabParent);
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND",lastLiquidTileElement+"Splash",transform,EvilAudioManager.LoopType.NoLoop);
                    
                }
                animatorSetBool("swim", false);
                _isCharacterSwimming = false;

                // The shadow is restored only when no one is carrying this character.
                if (characterPrefab.shadow != null && !characterPrefab.shadow.activeInHierarchy&& objectController.myPicker==null)
                    characterPrefab.shadow.SetActive(true);
                return;
            }


            if (walkable)
            {
                // The splash and the lasting contact effect spawn only on the first frame of
                // walking on the liquid, when no contact effect exists yet.
                if (currentLiquidContactEffect == null)
                {
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + lastLiquidTileElement + "Splash", posWherePrefabParent);
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", lastLiquidTileElement + "Splash", transform, EvilAudioManager.LoopType.NoLoop);
                    currentLiquidContactEffect = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + lastLiquidTileElement + "Contact", posWherePrefabParent + new Vector3(0, 0.02f, 0.1f)).gameObject;
                }


                animatorSetBool("swim", false);
                _isCharacterSwimming = false;
                if (characterPrefab.shadow != null && !characterPrefab.shadow.activeInHierarchy&& objectController.myPicker==null)
                    characterPrefab.shadow.SetActive(true);
                return;
            }
            else
            {
                // The entry frame plays the splash and sets the swimming flag. The contact effect
                // is created on a later frame if it is still missing.
                if (!isCharacterSwimming)
                {
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + lastLiquidTileElement + "Splash", posWherePrefabParent);
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", lastLiquidTileElement + "Splash", transform, EvilAudioManager.LoopType.NoLoop);
                    

                    // Bosses get the swimming flag but no swim animation.
                    if (!(characterType == CharacterType.Boss))
                        animatorSetBool("swim", true);
                    _isCharacterSwimming = true;

                }
                else if (currentLiquidContactEffect == null)
                {
                    currentLiquidContactEffect = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + lastLiquidTileElement + "Contact", posWherePrefabParent + new Vector3(0, 0.02f, 0.1f)).gameObject;
                }


                if (pickedObject != null)
                {
                    dropObject();
                }


                if (characterPrefab.shadow != null && characterPrefab.shadow.activeInHierarchy)
                    characterPrefab.shadow.SetActive(false);
                // Deep, non-walkable liquid also deals floor damage through the same tick logic as
                // harmful ground.
                manageFloorDamage();
            }



        }
        else
        {
            if (onLiquidInteractionUpdate != null)
                onLiquidInteractionUpdate(EvilTimer.deltaTime(), null, false, false);
            
            animatorSetBool("swim", false);
            _isCharacterSwimming = false;
            if (characterPrefab.shadow != null && !characterPrefab.shadow.activeInHierarchy&& objectController.myPicker==null)
                characterPrefab.shadow.SetActive(true);
            clearLiquidContactEffect();
        }
    }
    
    /// <summary>
    /// Returns the material's RPG unit only when the top tile has a non-empty element that harms
    /// this character. It returns null when there is no tile or the material is harmless.
    /// </summary>
    public RPGUnit getHarmfulTileRpgUnit(Vector3 position,bool considerArmorAsDamage=false)
    {
        var tl = TileMap3dManager.Self.getTopTile(position.x, position.z);
        if (tl != null)
        {
            var rpgUnit = TilesMaterialManager.getMaterialRpgUnit(tl.material);
            var materialElement = rpgUnit.computedStats["Material"]["element"].asString;
            if (!(materialElement.IsNullOrEmpty())
                && damageReceiver.isElementContactHarmful(materialElement,considerArmorAsDamage))
            {
                return rpgUnit;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Time accumulates while standing on a harmful tile, and each full tick deals round(tick x
    /// FloorDamage x level tier). For example, 0.5 x 10 x 3 = 15. Leaving the tile resets the
    /// accumulator, so a new contact waits a full tick. The tier comes from the active level for
    /// every character.
    /// </summary>
    protected void manageFloorDamage()
    {
        RPGUnit harmfulTileUnit = getHarmfulTileRpgUnit(transform.position,true);

        if (harmfulTileUnit != null)
        {
            floorTickTimeGap += EvilTimer.timers[0].deltaTime;
			if (floorTickTimeGap >= GameOptions.Self.floorDamageTickInSeconds)
            {
                floorTickTimeGap = 0;
                // The sound comes from computedStats, while the damage values below come from
                // objectStats. An empty sound falls back to a generic impact.
                string sfx = harmfulTileUnit.computedStats["Material"]["AppliedSfx"].asString;

                if (sfx.IsNullOrEmpty())
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric",this.transform);
                else
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", sfx, this.transform);

                // Floor damage plays no hit animation, cannot be dodged and can hit stunned
                // characters.
                DamageDealer.dealGenericDamage(damageReceiver
                    , Mathf.RoundToInt(GameOptions.Self.floorDamageTickInSeconds * harmfulTileUnit.objectStats["Material"]["FloorDamage"].asFloat * BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier)
                    , 0
                    , harmfulTileUnit.objectStats["Material"]["PerksToApply"].asString
                    , harmfulTileUnit.objectStats["Material"]["element"].asString
                    , null,
                    DamageDealerTypes.FloorLiquid, DamageDealer.HitFlags.NoHitAnimation | DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned);
            }
        }
        else
        {
            floorTickTimeGap = 0;
        }

        managedFloorDamageThisFrame = true;
    }

    /// <summary>
    /// Splits on commas and drops empty entries, so "burn,,slow" adds two perks. The dealer's game
    /// unit, or null, is passed on. With returnNewPerksOnly, unique perks that were already present
    /// are left out of the result. The result is null for empty input and otherwise a list,
    /// possibly empty.
    /// </summary>
    public virtual List<Perk> applyPerks(string perks, CharacterController trueDealer,bool returnNewPerksOnly=false)
    {
        if ((string.IsNullOrEmpty(perks)))
            return null;
        
        List<Perk> appliedPerks=new List<Perk>();
        string[] perkArray = perks.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        
        GameUnit gu = null;
        if(trueDealer!=null)
            gu=trueDealer.connector.gameUnit;


        
        foreach (var perk in perkArray)
        {
            // Checked per entry before adding. A unique perk listed twice, as in "burn,burn",
            // counts as already present on its second entry.
            bool priorHasPerk = connector.gameUnit.hasPerk(perk);
            var applied = connector.gameUnit.addPerk(perk, gu);
            if (applied != null)
            {
                if (!(applied.perkUnique && priorHasPerk && returnNewPerksOnly))
                    appliedPerks.Add(applied);
            }
           
        }


        return appliedPerks;
    }

    /// <summary>
    /// Static entry points that look up the character on the unit's connector and make it the
    /// dealer of its own trait perk.
    /// </summary>
    public static void applyTraitPerk(string perk, RPGUnit charRpgUnit)
    {
        var script = charRpgUnit.parentGameUnit.connector.GetComponent<CharacterController>();
        script.applyPerk(perk, script);
    } 

    public static void removeTraitPerk(string perk, RPGUnit charRpgUnit)
    {
        var script = charRpgUnit.parentGameUnit.connector.GetComponent<CharacterController>();
        script.removePerk(perk, script);
    } 

    /// <summary>
    /// With the default true, a unique perk already present returns null even though addPerk was
    /// still called. Callers cannot tell this apart from a failed add.
    /// </summary>
    public virtual Perk applyPerk(string perk, CharacterController trueDealer,bool returnNewPerkOnly=true)
    {
        if ((string.IsNullOrEmpty(perk)))
            return null;

        GameUnit gu = null;
        if (trueDealer != null)
            gu = trueDealer.connector.gameUnit;
      
        bool priorHasPerk = connector.gameUnit.hasPerk(perk);

       
        var applied = connector.gameUnit.addPerk(perk, gu);
        if (applied != null)
        {
            if(!(applied.perkUnique && priorHasPerk && returnNewPerkOnly))
                return applied;
        }
           




        return null;

    }

    /// <summary>
    /// Only the perk name and the multiplicity flag reach the game unit. trueDealer is not passed
    /// on.
    /// </summary>
    public virtual void removePerk(string perk, CharacterController trueDealer,bool ignoreUniquesMultiplicity=false)
    {

        if ((string.IsNullOrEmpty(perk)))
            return;

        connector.gameUnit.removePerk(perk,ignoreUniquesMultiplicity);

    }

    /// <summary>
    /// Resets the stun window and grants experience outside the arena. It then fires onDeath and
    /// broadcasts DEATH with this unit's ID.
    /// </summary>
    public virtual void die(CharacterController trueDealer = null,bool denyPreDeath=false)
    {
        stunCumulativeTimeWindow = 0;
		if (ArenaGameplay.Self == null) {
            
			TorletraProfileSavegame.addExperiencePoints (connector ["Fixed"] ["expGranted"].asInt);
		}
        if (onDeath != null)
        {
            onDeath();
        }

        MessageDispatcher.Self.sendMessage(-1, connector.gameUnit.getID(), "DEATH", string.Empty);
    }

    /// <summary>
    /// Passed to the camera bounds check in applyMovement.
    /// </summary>
    private TimeBuildupEvent warpWarningTimer = new TimeBuildupEvent();

    /// <summary>
    /// When a liquid contact effect was active, a splash of the last liquid element plays at the
    /// position getLiquidDepth reports. Death effects spawn 0.2 up and 0.2 back, and debris
    /// replaces the body only when leaveDebris is true.
    /// </summary>
    public void deathEffects(bool leaveDebris = true)
    {
        
		if (clearLiquidContactEffect()) {

			Vector3 posPrefabParent;
			this.getLiquidDepth (out posPrefabParent);

			SceneManager.Self.AddGamePrefab ("StaticObjects/Effects/" + lastLiquidTileElement + "Splash", posPrefabParent);
			EvilAudioManager.Self.PlaySFX3D ("3DSOUND", lastLiquidTileElement + "Splash", transform, EvilAudioManager.LoopType.NoLoop);
        }

        if (!StringExt.IsNullOrEmpty(deathGfx))
        {
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + deathGfx, transform.position + new Vector3(0, 0.2f, 0.2f));
        }

        if (!StringExt.IsNullOrEmpty(deathSfx))
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", deathSfx, transform);
        }

        if (leaveDebris)
        {
            if (!StringExt.IsNullOrEmpty(deathReplaceDebris))
            {
                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + deathReplaceDebris, transform.position);
            }
        }
    }

    /// <summary>
    /// Broadcasts PREDEATH before spawning the configured effect and sound.
    /// </summary>
    public void preDeathEffects()
    {
        MessageDispatcher.Self.sendMessage(-1, connector.gameUnit.getID(), "PREDEATH", string.Empty);
        if (!StringExt.IsNullOrEmpty(preDeathGfx))
        {
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + preDeathGfx, transform.position + new Vector3(0, 0.2f, 0.2f));
        }
        if (!StringExt.IsNullOrEmpty(preDeathSfx))
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", preDeathSfx, transform);
        }
    }

    /// <summary>
    /// Does nothing while the game is loading, so no SPAWN message or effect is produced then.
    /// </summary>
    public void spawnEffects()
    {
        if (GamePlayManager.loading)
            return;
  
        MessageDispatcher.Self.sendMessage(-1, connector.gameUnit.getID(), "SPAWN", string.Empty);
        if (!StringExt.IsNullOrEmpty(spawnGfx))
        {
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + spawnGfx, transform.position + new Vector3 (0,0.2f,0.2f));
        }
        if (!StringExt.IsNullOrEmpty(spawnSfx))
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", spawnSfx, transform);
        }
    }

    /// <summary>
    /// _stun decides whether this hit stuns. Only a successful stun closes the talk balloon and
    /// fires onStunned.
    /// </summary>
    public bool stun(int stunPower)
    {
        var stunResult = _stun(stunPower);
        if (stunResult)
        {
            if (myTalkBalloon != null)
                myTalkBalloon.close();
            if (onStunned != null)
                onStunned();
        }
        return stunResult;
    }

    /// <summary>
    /// Fires onUnstunned before resetting the window and calling the derived _unstun.
    /// </summary>
    public void unstun(bool selfRecovered = false)
    {
        if (onUnstunned != null)
            onUnstunned();

        stunCumulativeTimeWindow = 0;
        _unstun(selfRecovered);
    }

    public void onRecoveryFinished()
    {
        recovering = false;
    }



    protected float currentStunAmount;
    public bool stunRecoveryDisabled;

    /// <summary>
    /// Each hit reopens the accumulation window and adds its power. When the total reaches
    /// stunResistance, it resets to 0 and stuns. For example, with resistance 100, hits of 40, 40
    /// and 30 stun on the third hit at 110. With resistance 0, any hit stuns.
    /// </summary>
    public virtual bool _stun(int stunPower)
    {
        stunCumulativeTimeWindow = GameOptions.Self.cumulativeStunTimeWindow;

        stunCumulativeAmount += stunPower;
	    if (stunCumulativeAmount >= stunResistance)
	    {
		    stunCumulativeAmount = 0;
		    return true;
	    }

	    return false;

	    }

    public virtual void _unstun(bool selfRecovered)
    {

    }



    protected float stunCumulativeTimeWindow;
    protected int stunCumulativeAmount;

    protected bool dialogStopped;

    

    /// <summary>
    /// Blocks or reopens the damage receiver for the length of a dialog. Both base versions return
    /// false.
    /// </summary>
    public virtual bool dialogStart()
    {
        if (damageReceiver != null)
            damageReceiver.externalDeny = true;
        return false;
    }

    public virtual bool dialogEnd()
    {
        
        if (damageReceiver != null)
            damageReceiver.externalDeny = false;
        return false;
    }

    /// <summary>
    /// anim_walking is set by move during the frame and cleared here, so this must run after move
    /// each frame, or the walk state is lost.
    /// </summary>
    protected void manageAnimations()
    {
		if (!characterPrefab.immovable)
           animatorSetBool("walk", anim_walking);
        anim_walking = false;
    }

    /// <summary>
    /// Keeps the carried object at the pick point. Non-character objects are shifted by their pick
    /// centre and 0.1 toward negative z, and the rotation closes 15 x dt of the gap each frame, for
    /// example 0.3 at dt 0.02.
    /// </summary>
    protected void managePickedObject()
    {
        if (pickedObject != null)
        {
            if (characterPrefab.noOffsetpickupPoint)
                pickedObject.transform.position = characterPrefab.pickedPoint.position;
            else
            {
                Vector3 offset = Vector3.zero;

				if (pickedObject.GetComponent<CharacterController> () == null) {
					offset = pickedObjectCenter;
				}


                    
                pickedObject.transform.position = characterPrefab.pickedPoint.position - offset  - Vector3.forward * 0.1f;
                pickedObject.transform.rotation = Quaternion.Lerp(pickedObject.transform.rotation, characterPrefab.pickedPoint.rotation, EvilTimer.timers[0].deltaTime * 15);
            }
        }
    }

    /// <summary>
    /// Spawns the unit 1000 units above the character and tries to pick it on the next frame.
    /// Success sets it as the carried object and runs the callback. A failed pick, or a unit
    /// without ObjectController, removes the unit and logs an error.
    /// </summary>
    protected void loadThrowableObject(string gameUnitName, OnGenericCharacterEvent onLoadThrowableComplete = null)
    {
        GameUnit gu = SceneManager.Self.AddGameUnit(gameUnitName, transform.position + Vector3.up * 1000, Quaternion.identity);
        if (gu == null)
            return;
        ObjectController oc=gu.gameObject.GetComponent<ObjectController>();
        if (oc != null)
        {
            Easing.easeNextFrame("needed", delegate(Easing es)
            {
                if (oc.pickMe(this))
                {
                    pickedObject = oc.transform;
                    animatorSetTrigger("pickUp");
                    pickedObjectCenter = pickedObjectObjectController.pickCenter;
                    stopTime = pickupStopTime;

                    if(onLoadThrowableComplete!=null)
						onLoadThrowableComplete();
                }
                else
                {
                    SceneManager.Self.RemoveGameUnit(gu,true);
                    Debug.LogError("Item " + gu.rpgUnitName + " cannot be loaded because pickup failed");
                }
            },
            RenderTimerType.UnityUpdate);
            
        }
        else
        {
            SceneManager.Self.RemoveGameUnit(gu, true);
            Debug.LogError("Item " + gu.rpgUnitName + " cannot be loaded because it's missing the ObjectController component");
        }
    }

    /// <summary>
    /// A pickable unit, one whose lock slot is absent or can be unlocked, goes to equipment and
    /// then inventory. If both are full, it is tossed with a random impulse of horizontal radius
    /// 1.8 and height 1.6 to 2.4, and false is returned. Any other unit is carried physically
    /// through pickMe.
    /// </summary>
    protected bool pickObject(ObjectController oc)
    {
        GameUnitConnector gameUnitConnector = oc.connector;
        if (gameUnitConnector != null )
        {
            if (gameUnitConnector.gameUnit["Action"]["Pickable"].asFloat == 1)
            {
                ObjectStandLockSlot los=null;
                los = oc.getLockSlot();
                if (los == null||los.canUnlock(this))
                {
                    if (los != null)
                        los.requestUnlock(this);

                    if (characterType == CharacterType.Player)
                    {
                        PlayerController pc = (PlayerController) this;
                        if (pc.infoBaloon != null)
                        {
                            pc.infoBaloon.closeAndRecycle();
                            pc.infoBaloon = null;
                        }
                    }
                    

                    // Equipping comes first, under the current policy and not silently. The
                    // inventory is tried only if equipping fails.
                    if (equipItem(gameUnitConnector.gameUnit,getEquipPolicy(),false,false) || addToInventory(gameUnitConnector.gameUnit))
                    {
                        oc = null;
                        stopTime = pickupStopTime;
                        if (gameUnitConnector.gameUnit.isTagged("Equipment"))
                            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ItemPickup" + LootSystem.getRarityColorName(gameUnitConnector)
                            , gameUnitConnector.gameObject.transform.position + new Vector3(0, 0.35f, 0)
                            , Quaternion.Euler(0, 180, 0));
                        EvilAudioManager.Self.PlaySFX("GLOBAL", "equipItemFromGround");
                        return true;
                    }

                    Vector2 circle = UnityEngine.Random.insideUnitCircle*1.8f;
                    float forceY = 2*UnityEngine.Random.Range(0.8f, 1.2f);
                    gameUnitConnector.gameObject.GetComponent<Rigidbody>().AddForce(circle.x, forceY, circle.y,
                        ForceMode.Impulse);
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/small_ground_dustpuff",
                        gameUnitConnector.gameObject.transform.position + new Vector3(0, -0.1f, 0.1f),
                        Quaternion.Euler(0, 0, 0));
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "inventoryFull", this.transform);
                    return false;
                }
            }
        }

        // Reached for units with no connector, units that are not pickable as items, or units
        // whose lock refuses. Success raises onPickedItem and starts the carry.
        if (oc != null &&oc.pickMe(this))
        {
            if(onPickedItem!=null)
                onPickedItem(oc);
           
            pickedObject = oc.transform;
            animatorSetTrigger("pickUp");
            pickedObjectCenter = pickedObjectObjectController.pickCenter;
            stopTime = pickupStopTime;

            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Unlike releaseObject, this tells the object it was dropped before forgetting it.
    /// </summary>
    public void dropObject()
    {
        if (pickedObject == null)
            return;
        pickedObjectObjectController.dropMe();
        pickedObject = null;
    }

    public void releaseObject()
    {
        if (pickedObject == null)
            return;
        
        pickedObject = null;
    }

    /// <summary>
    /// Requires a carried object. Eating handlers may settle the outcome, and otherwise eatable
    /// items heal through the damage receiver. An explosive that did not come back Immune explodes
    /// with this character as dealer. Otherwise a carried character is killed and any other unit
    /// removed.
    /// </summary>
    public void eatObject()
    {
        var eatableComponent = pickedObject.GetComponent<EatableBehaviour>();
        DamageOutcome outcome=DamageOutcome.MustBeManaged;
        if (eatableComponent != null)
        {
            if (onEating != null) onEating(eatableComponent, damageReceiver, ref outcome);

            if (outcome == DamageOutcome.MustBeManaged)
            {
                outcome = damageReceiver.eatHealing(eatableComponent.feedingPoints, eatableComponent.element,
                    eatableComponent.perks);
            }

        }

        if (pickedObjectObjectController.throwBehaviour.isExplosive&&outcome!=DamageOutcome.Immune)
        {
            pickedObjectObjectController.damageDealer.trueDealer = this;
            pickedObjectObjectController.throwBehaviour.checkExplosion();
        }
        else
        {
            CharacterController cc= pickedObject.GetComponent<CharacterController>() ;
            if (cc != null)
            {
                cc.suicideCharacter();
            }
            else
            {
                SceneManager.Self.RemoveGameUnit(pickedObject.GetComponent<GameUnitConnector>().gameUnit, false);
            }
        }
        releaseObject();
    }



    /// <summary>
    /// Undoes the registrations made in init and Awake: the animator, the pool hooks and the dialog
    /// stop list.
    /// </summary>
    public override void _OnDestroy()
    {
        base._OnDestroy();

        if (anim != null)
        {
            GamePlayManager.unregisterAnimator(anim);
        }
        PooledObjectControllerBehaviour pooledObjectController = GetComponent<PooledObjectControllerBehaviour>();
        pooledObjectController.onActivation -= onObjectActivated;
        pooledObjectController.onDeactivation -= onObjectDeactivated;

        GamePlayManager.charsToStopInDialogs.Remove(this);

    }

    protected CharacterController()
    {
    }


    

    protected abstract void onBodyContactWithCharacter(CharacterController contact);

    /// <summary>
    /// Awake adds the character under the same condition, so the Contains check keeps the dialog
    /// list free of duplicates and logs when one is found.
    /// </summary>
    protected virtual void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        setUpConnectors();

        
        if (!connector["Action"]["DialogAllowed"].asBool)
        {
            if(GamePlayManager.charsToStopInDialogs.Contains(this))
                Debug.LogError("ALREADY CONTAINS !");
            else
				GamePlayManager.charsToStopInDialogs.Add(this);
        }
    }

    /// <summary>
    /// Tears down per-use state: dialog membership, movement effects, perk scripts, and the items
    /// in its own Default container and Equipment. It restores the original x scale, then removes
    /// this component at once, so nothing in this instance may run after DestroyImmediate.
    /// </summary>
    protected  virtual void onObjectDeactivated(PooledObjectControllerBehaviour myself)
    {
        GamePlayManager.charsToStopInDialogs.Remove(this);

        characterPrefab.resetMovementEffects();

        clearPerkScripts();
        removeInventorytItems();
        removeEquipmentItems();


        Vector3 prevScale = this.transform.localScale;
        prevScale.x = originalXScale;
        this.transform.localScale = prevScale;

        DestroyImmediate(this);
    }

    

    /// <summary>
    /// addToSlot returning null means the unit was accepted. Players use only the target container,
    /// by default the shared Default inventory. Other characters ignore the target and try each of
    /// their own containers in key order.
    /// </summary>
    public bool addToInventory(GameUnit gu, InventorySlotContainer targetInventory = null)
    {
        if (targetInventory == null)
        {
            targetInventory =
                BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"];
        }

        if (characterType == CharacterType.Player)
        {
            if (targetInventory.addToSlot(gu) == null)
                return true;

            return false;
        }

        foreach (var containerName in connector.gameUnit.rpgUnit.inventory.containers.Keys)
        {
            if (connector.gameUnit.rpgUnit.inventory[containerName].addToSlot(gu) == null)
                return true;
        }

        return false;
        
    }

    /// <summary>
    /// Searches the shared Default inventory for players, then the character's own containers. If
    /// the unit is not found, nothing happens. Otherwise it is removed and destroyed, and its sell
    /// price is added to the global money whichever character sells it.
    /// </summary>
    public void sellInventoryItem(GameUnit gu)
    {
        InventorySlotContainer invCont = null;
        int slot = 0;

        if (characterType == CharacterType.Player)
        {
            for (int i = 0; i < BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].slots.Length; i++)
            {
                if (BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].slots[i] == gu)
                {
                    invCont = BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"];
                    slot = i;
                    break;
                }
            }
        }

        if (invCont == null)
        {
            foreach (var containerName in connector.gameUnit.rpgUnit.inventory.containers.Keys)
            {
                for (int i = 0; i < connector.gameUnit.rpgUnit.inventory[containerName].slots.Length; i++)
                {
                    if (connector.gameUnit.rpgUnit.inventory[containerName].slots[i] == gu)
                    {
                        invCont = connector.gameUnit.rpgUnit.inventory[containerName];
                        slot = i;
                        break;
                    }
                }

                if (invCont != null)
                {
                    break;
                }
            }
        }
        
        if(invCont==null)
            return;
        
        
        EvilAudioManager.Self.PlaySFX("GLOBAL", "cashSound");
        invCont.removeFromSlot(slot);
        PlayerController.globalSalami += LootSystem.itemSellPrice(gu.connector);
        SceneManager.Self.RemoveGameUnit(gu,false);

    }

    /// <summary>
    /// Uses the same search as selling. The unit is placed one unit above the character, made
    /// non-kinematic and tossed with a horizontal impulse within radius 1 and upward force between
    /// 1.6 and 2.4, then its perks are recalculated.
    /// </summary>
    public void dropInventoryItem(GameUnit gu)
    {
        InventorySlotContainer invCont = null;
        int slot = 0;

        if (characterType == CharacterType.Player)
        {
            for (int i = 0; i < BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].slots.Length; i++)
            {
                if (BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].slots[i] == gu)
                {
                    invCont = BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"];
                    slot = i;
                    break;
                }
            }
        }

        if (invCont == null)
        {
            foreach (var containerName in connector.gameUnit.rpgUnit.inventory.containers.Keys)
            {
                for (int i = 0; i < connector.gameUnit.rpgUnit.inventory[containerName].slots.Length; i++)
                {
                    if (connector.gameUnit.rpgUnit.inventory[containerName].slots[i] == gu)
                    {
                        invCont = connector.gameUnit.rpgUnit.inventory[containerName];
                        slot = i;
                        break;
                    }
                }

                if (invCont != null)
                {
                    break;
                }
            }
        }
        
        if(invCont==null)
            return;
        
        
        EvilAudioManager.Self.PlaySFX("GLOBAL", "dropItemDrag");
        invCont.removeFromSlot(slot);

        

        gu.gameObject.transform.position = transform.position+Vector3.up;


        Vector2 circle = UnityEngine.Random.insideUnitCircle*1f;
        float forceY = 2*UnityEngine.Random.Range(0.8f, 1.2f);
        Rigidbody rb = gu.gameObject.GetComponent<Rigidbody>();
        rb.isKinematic = false;
        rb.AddForce(circle.x, forceY, circle.y,
            ForceMode.Impulse);


        gu.rpgUnit.recalcPerks();

    }
    
    
    /// <summary>
    /// Refuses the swap when either item does not fit the other slot's type check. Empty slots are
    /// allowed on either side.
    /// </summary>
    public bool swapInventoryItems(string srcContainer,int srcSlot,string destContainer,int destSlot)
    {

        var firstGu= connector.gameUnit.rpgUnit.inventory[srcContainer].slots[srcSlot];
        var secondGu= connector.gameUnit.rpgUnit.inventory[destContainer].slots[destSlot];

        if (firstGu != null && !connector.gameUnit.rpgUnit.inventory[destContainer].checkType(firstGu, destSlot)
            || secondGu != null && !connector.gameUnit.rpgUnit.inventory[srcContainer].checkType(secondGu, srcSlot))
        {
            return false;
        }


        if(firstGu!=null)
        {
            connector.gameUnit.rpgUnit.inventory[srcContainer].removeFromSlot(srcSlot);
            connector.gameUnit.rpgUnit.inventory[destContainer].addToSlot(firstGu, destSlot);
        }
        else
        {
            connector.gameUnit.rpgUnit.inventory[destContainer].removeFromSlot(destSlot);
        }

        if(secondGu!=null)
        {
            connector.gameUnit.rpgUnit.inventory[srcContainer].addToSlot(secondGu, srcSlot);
        }
        else
        {
            connector.gameUnit.rpgUnit.inventory[srcContainer].removeFromSlot(srcSlot);
        }
        

        return true;
    }

    /// <summary>
    /// Chooses the slot by the first matching tag. Under Deny an occupied slot gives -1, for
    /// example a second hat. Items go to Equipment slot 1 when it is empty, or under a swap policy
    /// while SCMInventory is closed. Otherwise they go to the first free belt slot, 0 then 1, else
    /// 2. Trinkets use slot 4, then 6.
    /// </summary>
    public int getEquipmentSlot(GameUnit gu, out string containerName)
    {
		//1 item
		//0 hat
		//2 chest
		//3 offhand
		//4 trinket
		//5 pants

		EquipPolicy policy = getEquipPolicy();
		bool isDenyPolicy = policy == EquipPolicy.Deny;

		var equipment = connector.gameUnit.rpgUnit.inventory["Equipment"];
		var belt = connector.gameUnit.rpgUnit.inventory["Belt"];
		containerName = "Equipment";

        if (gu.isTagged("EquipmentHat"))
            return isDenyPolicy && equipment.isFull(0) ? -1 : 0;

        if (gu.isTagged("EquipmentItem"))
        {
			if (equipment.isEmpty(1) ||(policy == EquipPolicy.Swap || policy == EquipPolicy.SwapAndDrop) && (SCMInventory.self == null || !SCMInventory.self.isActiveAndEnabled))
				return 1;

			// When the belt is full, the item targets Equipment slot 1. Under Deny this hinges on
			// belt.isFull(1).
			if (belt.isFull()) {
				return isDenyPolicy && belt.isFull(1) ? -1 : 1;
			}

			containerName = "Belt";

			if (belt.isEmpty(0))
				return 0;
			

			if (belt.isEmpty(1))
				return 1;

			return isDenyPolicy && belt.isFull(2) ? -1 : 2;
	
        }

        if (gu.isTagged("EquipmentChest"))
            return isDenyPolicy && equipment.isFull(2) ? -1 : 2;

        if (gu.isTagged("EquipmentOffhand"))
            return isDenyPolicy && equipment.isFull(3) ? -1 : 3;

        if (gu.isTagged("EquipmentTrinket"))
        {
            if(equipment.isEmpty(4))
                return 4;
			return isDenyPolicy && equipment.isFull(6) ? -1 : 6;
        }
            

        if (gu.isTagged("EquipmentPants"))
            return isDenyPolicy && equipment.isFull(5) ? -1 : 5;

        return -1;
    }

	/// <summary>
	/// The same table keyed by a tag string. Here a swap policy selects Equipment slot 1 whether or
	/// not SCMInventory is open.
	/// </summary>
	public int getEquipmentSlot(string tag, out string containerName)
	{
		//1 item
		//0 hat
		//2 chest
		//3 offhand
		//4 trinket
		//5 pants

		EquipPolicy policy = getEquipPolicy();
		bool isDenyPolicy = policy == EquipPolicy.Deny;

		var equipment = connector.gameUnit.rpgUnit.inventory["Equipment"];
		var belt = connector.gameUnit.rpgUnit.inventory["Belt"];
		containerName = "Equipment";

        switch (tag)
        {
            case "EquipmentHat":
                return isDenyPolicy && equipment.isFull(0) ? -1 : 0;
            case "EquipmentItem":
                if (equipment.isEmpty(1) || policy == EquipPolicy.Swap || policy == EquipPolicy.SwapAndDrop)
                    return 1;

                if (belt.isFull())
                {
                    return isDenyPolicy && belt.isFull(1) ? -1 : 1;
                }

                containerName = "Belt";

                if (belt.isEmpty(0))
                    return 0;


                if (belt.isEmpty(1))
                    return 1;

                return isDenyPolicy && belt.isFull(2) ? -1 : 2;
            case "EquipmentChest":
                return isDenyPolicy && equipment.isFull(2) ? -1 : 2;
            case "EquipmentOffhand":
                return isDenyPolicy && equipment.isFull(3) ? -1 : 3;
            case "EquipmentTrinket":
                if (equipment.isEmpty(4))
                    return 4;
                return isDenyPolicy && equipment.isFull(6) ? -1 : 6;
            case "EquipmentPants":
                return isDenyPolicy && equipment.isFull(5) ? -1 : 5;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Scans Equipment slots 0 to 6, then Belt slots 0 to 2. When the unit is in neither, slot is
    /// -1 and container is null.
    /// </summary>
    public bool isCurrentlyEquipped(GameUnit gu, out InventorySlotContainer container, out int slot)
    {
        var equip = connector.gameUnit.rpgUnit.inventory["Equipment"];
        //1 item
        //0 hat
        //2 chest
        //3 offhand
        //4 trinket
        //5 pants

        for (int i = 0; i < 7; i++)
        {
            if (equip.slots[i] == gu)
            {
                slot = i;
                container = equip;
                return true;
            }
        }

        var inv = connector.gameUnit.rpgUnit.inventory["Belt"];
        for (int i = 0; i < 3; i++)
        {
            if (inv.slots[i] == gu)
            {
                slot = i;
                container = inv;
                return true;
            }
        }

        slot = -1;
        container = null;
        return false;
    }

    /// <summary>
    /// Slot 1 of Equipment holds the action item that initAction binds item actions to.
    /// </summary>
    public GameUnit getEquipmentItem()
    {
        return connector.gameUnit.rpgUnit.inventory["Equipment"].slots[1];
    }

    /// <summary>
    /// Returns false only for an empty slot. When the shared Default inventory is full, it plays
    /// the denied sound and returns true without moving anything.
    /// </summary>
    public bool unequipItem(InventorySlotContainer inventoryContainer, int slot)
    {


        var gameUnit = inventoryContainer.slots[slot];
        if (gameUnit == null)
            return false;

        if (BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].isFull())
        {
            EvilAudioManager.Self.PlaySFX("GLOBAL", "unequipItemDenied");
            return true;
        }

        inventoryContainer.removeFromSlot(slot);
        addToInventory(gameUnit);

        EvilAudioManager.Self.PlaySFX("GLOBAL", "unequipItem");

        return true;
    }

    /// <summary>
    /// addToSlot returns the unit itself when rejected, which is put back into its source slot. It
    /// returns a displaced unit when the slot was taken, and that unit goes into the freed source
    /// slot.
    /// </summary>
    public bool equipItem(InventorySlotContainer sourceContainer, int sourceSlot)
    {


        var gameUnit = sourceContainer.slots[sourceSlot];
        if (gameUnit == null)
            return false;

        string containerName;
        int equipSlot = getEquipmentSlot(gameUnit,out containerName);

        if (equipSlot < 0)
            return false;

        sourceContainer.removeFromSlot(sourceSlot);

        
        var reject = connector.gameUnit.rpgUnit.inventory.addToSlot(containerName, gameUnit, equipSlot);
        if (reject == gameUnit)
        {
            sourceContainer.addToSlot(reject, sourceSlot);
            return false;
        }

        EvilAudioManager.Self.PlaySFX("GLOBAL", "equipItem");

        if (reject != gameUnit && reject != null)
        {
            sourceContainer.addToSlot(reject, sourceSlot);
        }

        return true;
    }

    /// <summary>
    /// sourceIsBelt forces Equipment slot 1. For players, the current slot is found in the belt or
    /// the shared Default inventory. A displaced unit is destroyed under Delete, dropped under
    /// SwapAndDrop, or otherwise returned to the source container. The equipped unit is hidden and
    /// parented to this character.
    /// </summary>
    public bool equipItem(GameUnit gu,EquipPolicy equipPolicy,bool silent=false,bool sourceIsBelt=false)
    {
		//1 item
		//0 hat
		//2 chest
		//3 offhand
		//4 trinket
		//5 pants

        if (gu == null)
            return false;
        string containerName = null;
        int equipSlot = -1;
        if (sourceIsBelt)
        {
            equipSlot = 1;
            containerName = "Equipment";
        }
        else
        {
            equipSlot = getEquipmentSlot(gu, out containerName);
        }


        if (equipSlot < 0)
            return false;

        InventorySlotContainer sc = null;
        int currSlot = -1;

        if (characterType == CharacterType.Player)
        {
            if (sourceIsBelt)
            {
                sc = connector.gameUnit.rpgUnit.inventory["Belt"];
                for (int i = 0; i < connector.gameUnit.rpgUnit.inventory["Belt"].slots.Length; i++)
                {
                    if (connector.gameUnit.rpgUnit.inventory["Belt"].slots[i] == gu)
                    {
                        currSlot = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].slots.Length; i++)
                {
                    if (BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"].slots[i] == gu)
                    {
                        sc = BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"];
                        currSlot = i;
                        break;
                    }
                }
            }
        }


        var reject = connector.gameUnit.rpgUnit.inventory.addToSlot(containerName, gu, equipSlot);
        if (reject == gu)
            return false;

        // Under SwapAndDrop the source slot is left as it is.
        if (sc != null && equipPolicy != EquipPolicy.SwapAndDrop)
            sc.removeFromSlot(currSlot);
		
		gu.gameObject.SetActive (false);
        SceneManager.Self.ParentTo(gu.connector, this.gameObject);

        if (reject != null)
        {
            switch (equipPolicy)
            {
                case EquipPolicy.Delete:
                    SceneManager.Self.RemoveGameUnit(reject, false);
                    break;
                case EquipPolicy.SwapAndDrop:
                    dropInventoryItem(reject);
                    break;
                default:
                    addToInventory(reject, sc);
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Swap returns a displaced item to the inventory, and SwapAndDrop throws it on the ground.
    /// Deny makes getEquipmentSlot refuse occupied slots, and Delete destroys the displaced unit.
    /// </summary>
    public enum EquipPolicy
    {
        Swap,SwapAndDrop,Deny,Delete
    }
    
	/// <summary>
	/// A static registry shared by every character for the process lifetime. The first registration
	/// per unit name wins, and later ones are ignored.
	/// </summary>
	private static Dictionary<string, List<string>> startingEquips = new Dictionary<string, List<string>>();
    public static void registerStartingEquipment(string gameUnitName, string equips)
    {

        if (equips.IsNullOrEmpty())
            return;
        if (startingEquips.ContainsKey(gameUnitName))
            return;

        // StringSplitOptions.None keeps empty entries, so "a,,b" registers three names.
        var equipsList = equips.Split(new[] { "," }, StringSplitOptions.None).ToList();

        startingEquips.Add(gameUnitName,equipsList);
    }

    public static List<string> getGuStartingEquip(string gameUnitName)
    {
        if (startingEquips.ContainsKey(gameUnitName))
            return startingEquips[gameUnitName];
        return null;
    }

    /// <summary>
    /// Skipped for save-loaded units whose prefab overrides the default inventory. Otherwise the
    /// current equipment is destroyed and each registered unit is spawned and equipped silently
    /// under Delete.
    /// </summary>
    private void setupStartingEquipment()
	{
        if (this.connector.gameUnit.loadedFromSavedata && characterPrefab.overrideDefaultInventory)
            return;

        var guEquip = getGuStartingEquip(connector.gameUnit.gameUnitID);
        if (guEquip != null)
        {
            removeEquipmentItems();

            foreach (string i in guEquip)
            {

                var itemGu = SceneManager.Self.AddGameUnit(i, Vector3.zero, Quaternion.identity);
                equipItem(itemGu, EquipPolicy.Delete,true);
            }
        }
    }

	private static Dictionary<string, List<string>> startingPerks = new Dictionary<string, List<string>>();
	public static void registerStartingPerks(string gameUnitName, string perks)
	{

		if (perks.IsNullOrEmpty())
			return;
		if (startingPerks.ContainsKey(gameUnitName))
			return;

		var perksList = perks.Split(new[] { "," }, StringSplitOptions.None).ToList();

		startingPerks.Add(gameUnitName,perksList);
	}

	public static List<string> getGuStartingPerks(string gameUnitName)
	{
		if (startingPerks.ContainsKey(gameUnitName))
			return startingPerks[gameUnitName];
		return null;
	}

    /// <summary>
    /// Skipped on the world map. Perks are added straight to the game unit with no dealer,
    /// bypassing applyPerk.
    /// </summary>
    private void applyStartingPerks()
    {
        if (WorldMapGui.Self != null)
            return;
        
        var perkNames = getGuStartingPerks(connector.gameUnit.gameUnitID);
        if (perkNames != null)
        {

            foreach (string i in perkNames)
            {
               connector.gameUnit.addPerk(i,null);

            }
        }
    }


    /// <summary>
    /// Adds a single shared perk and remembers it for removeBeliefsPerks. Only the world map is
    /// excluded here, not the arena.
    /// </summary>
    public void applyBeliefsPerk(Perk perk)
    {
        if (WorldMapGui.Self != null)
            return;
        
        connector.gameUnit.addSharedPerk(perk);
        currentBeliefPerks.Add(perk);
    }

    public void applyBeliefsPerks()
    {
        if (WorldMapGui.Self != null||(ArenaGameplay.Self!=null))
            return;
        var perks = BeliefTreeManager.getSavedBeliefPerks();
        if (perks != null)
        {
            foreach (Perk p in perks)
            {
                connector.gameUnit.addSharedPerk(p);
                currentBeliefPerks.Add(p);
            }
        }
    }

    public void removeBeliefsPerks()
    {
        if (WorldMapGui.Self != null || (ArenaGameplay.Self != null))
            return;
        foreach (Perk p in currentBeliefPerks)
        {
            connector.gameUnit.removeSharedPerk(p);
        }
        currentBeliefPerks.Clear();
    }

    /// <summary>
    /// Links a sibling ThrowBehaviour to this controller and resolves components. It joins the
    /// dialog stop list when dialogs are not allowed, matching onObjectActivated.
    /// </summary>
    protected virtual void Awake()
    {
        ThrowBehaviour tb=GetComponent<ThrowBehaviour>();
        if (tb != null)
        {
            tb.characterController = this;
        }

        setUpConnectors();
		if (!connector["Action"]["DialogAllowed"].asBool)
        {
            GamePlayManager.charsToStopInDialogs.Add(this);
        }
    }

    /// <summary>
    /// The window can be dragged by a strip 20 pixels high across its top.
    /// </summary>
    public void OnEditorGUI()
    {
        windowRect = GUI.Window(675, windowRect, window, "Character");
        LEGUIHelper.updateGUI();
    }

    /// <summary>
    /// Lists one row per equipment tag, with a button to pick a blueprint, a stack-size field for
    /// stackable items and a clear button. It also has an add button for the inventory. Choosing or
    /// clearing equipment marks the inventory as overridden, so save-loaded units keep this setup
    /// instead of their starting equipment.
    /// </summary>
    private void window(int winId)
    {
        GUI.DragWindow(new Rect(0, 0, 10000, 20));
        GUILayout.BeginVertical();

        string[] equipmentTags = { "EquipmentChest", "EquipmentHat", "EquipmentPants", "EquipmentItem", "EquipmentOffhand", "EquipmentTrinket" };
        int[] takenSlots = { 2, 0, 5, 1, 3, 6 }; // the slot of each tag that getEquipmentSlot denies when it is taken
        var equipment = connector.gameUnit.rpgUnit.inventory["Equipment"];

        characterPrefab.overrideDefaultInventory = GUILayout.Toggle(characterPrefab.overrideDefaultInventory, "Override default inventory");
        GUILayout.Label("Equipment");

        foreach (string equipmentTag in equipmentTags)
        {
            string containerName;
            // getEquipmentSlot also picks the row's slot for display, so an empty slot shows the
            // place a new item would go.
            int slot = getEquipmentSlot(equipmentTag, out containerName);
            if (slot < 0)
                slot = takenSlots[Array.IndexOf(equipmentTags, equipmentTag)];
            string unitId = string.Empty;
            int? stackSize = null;

            if (equipment.slots[slot] != null)
            {
                unitId = equipment.slots[slot].gameUnitID;
                if (equipment.slots[slot]["Action"]["Stackable"].asFloat == 1)
                    stackSize = Mathf.FloorToInt(equipment.slots[slot].rpgUnit.objectStats["Stacks"]["Stack Size"].asFloat);
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("    - " + equipmentTag);
            GUILayout.FlexibleSpace();

            if (GUILayout.Button(unitId != string.Empty ? unitId : "...") && !LEGUIHelper.nameSelectorOpened)
            {
                characterPrefab.overrideDefaultInventory = true;
                LEGUIHelper.openNameSelector("Select equipment", onSelectEquipment, GameUnitFactory.getBlueprintsList(), slot);
            }

            if (stackSize.HasValue)
            {
                string stackText = GUILayout.TextField(stackSize.Value.ToString(), GUILayout.Width(30), GUILayout.Height(25));
                int newStackSize = stackSize.Value;
                // int.TryParse writes 0 on failure, so typing letters gives 0, which is then
                // raised to the minimum of 1.
                int.TryParse(stackText, out newStackSize);
                if (newStackSize < 1)
                    newStackSize = 1;

                if (newStackSize != stackSize.Value)
                {
                    // overwriteDefault is set before writing the stack size.
                    equipment.slots[slot].rpgUnit.objectStats["Stacks"]["Stack Size"].overwriteDefault = true;
                    equipment.slots[slot].rpgUnit.objectStats["Stacks"]["Stack Size"].asFloat = newStackSize;
                }
            }

            if (GUILayout.Button("x"))
            {
                characterPrefab.overrideDefaultInventory = true;
                onSelectEquipment(string.Empty, slot);
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.Space(10);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Inventory items");
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("add") && !LEGUIHelper.nameSelectorOpened)
        {
            LEGUIHelper.openNameSelector("Select item", onSelectInventoryItem, GameUnitFactory.getBlueprintsList(), null);
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Removes and destroys every unit in the character's own Equipment container, slot by slot up
    /// to its capacity.
    /// </summary>
    public void removeEquipmentItems()
    {
        for (int i = 0; i < connector.gameUnit.rpgUnit.inventory["Equipment"].capacity; i++)
        {
            removeEquipmentItem(i);
        }
    }

    private void removeEquipmentItem(int slot)
    {
        var gameUnit = connector.gameUnit.rpgUnit.inventory["Equipment"].removeFromSlot(slot);
        if (gameUnit != null)
            SceneManager.Self.RemoveGameUnit(gameUnit, false);
    }

    /// <summary>
    /// Works on the character's own Default container, not the shared inventory, and does nothing
    /// when the container is absent.
    /// </summary>
    public void removeInventorytItems()
    {
        if (!connector.gameUnit.rpgUnit.inventory.containers.ContainsKey("Default"))
            return;

        for (int i = 0; i < connector.gameUnit.rpgUnit.inventory["Default"].capacity; i++)
        {
            removeInventoryItem(i);
        }
    }

    private void removeInventoryItem(int slot)
    {
        if (!connector.gameUnit.rpgUnit.inventory.containers.ContainsKey("Default"))
            return;

        var gameUnit = connector.gameUnit.rpgUnit.inventory["Default"].removeFromSlot(slot);
        if (gameUnit != null)
            SceneManager.Self.RemoveGameUnit(gameUnit, false);
    }

    /// <summary>
    /// Empties and destroys the slot first, and an empty name stops there. A new unit is kept only
    /// if getEquipmentSlot maps it to this same slot and the Delete-policy equip succeeds.
    /// Otherwise it is removed again.
    /// </summary>
    private void onSelectEquipment(string name, object param)
    {
        int slot = (int) param;
        var gameUnit = connector.gameUnit.rpgUnit.inventory["Equipment"].slots[slot];
        if (gameUnit != null)
        {
            connector.gameUnit.rpgUnit.inventory["Equipment"].removeFromSlot(slot);
            SceneManager.Self.RemoveGameUnit(gameUnit, false);
        }

        if (name != string.Empty)
        {
            gameUnit = SceneManager.Self.AddGameUnit(name, Vector3.zero, Quaternion.identity);
            if (gameUnit == null)
            {
                Debug.LogError("Cant find equipment: " + name);
                return;
            }

            string containerName;
            if (getEquipmentSlot(gameUnit, out containerName) != slot)
            {
                SceneManager.Self.RemoveGameUnit(gameUnit, false);
                return;
            }

            if (!equipItem(gameUnit, EquipPolicy.Delete))
                SceneManager.Self.RemoveGameUnit(gameUnit, false);
        }
    }

    /// <summary>
    /// The arena drops displaced items, the auto-swap option or an open SCMInventory swaps, and
    /// every other case denies.
    /// </summary>
    protected EquipPolicy getEquipPolicy()
    {
        if (GamePlayManager.Self.getGameplay() is ArenaGameplay)
            return EquipPolicy.SwapAndDrop;

        if (GameOptions.Self.autoSwapInventory || SCMInventory.self != null && SCMInventory.self.isActiveAndEnabled)
            return EquipPolicy.Swap;

        return EquipPolicy.Deny;
    }

    /// <summary>
    /// Spawns the chosen blueprint and adds it to inventory. If there is no room, the unit is
    /// removed again.
    /// </summary>
    private void onSelectInventoryItem(string name, object param)
    {
        if (name != string.Empty)
        {
            var gameUnit = SceneManager.Self.AddGameUnit(name, Vector3.zero, Quaternion.identity);
            if (gameUnit == null)
            {
                Debug.LogError("Cant find item: " + name);
                return;
            }

            if (!addToInventory(gameUnit))
                SceneManager.Self.RemoveGameUnit(gameUnit, false);
        }
    }

    /// <summary>
    /// Each variant passes its own period, color and curve name from GameOptions to flashCharacter.
    /// The grace variant does not force an override.
    /// </summary>
    public Easing graceFlashCharacter()
    {
        return flashCharacter(GameOptions.Self.graceFeedbackFlashPeriod, GameOptions.Self.graceFeedbackFlashColor, "GraceFlashing", false);
    }

    public Easing hitFlashCharacter()
    {
        return flashCharacter(GameOptions.Self.hitFeedbackFlashPeriod, GameOptions.Self.hitFeedbackFlashColor, "HitFeedback", true);
    }

    public Easing healFlashCharacter()
    {
        return flashCharacter(GameOptions.Self.hitFeedbackFlashPeriod, GameOptions.Self.goodHitFeedbackFlashColor, "HitFeedback", true);
    }

    /// <summary>
    /// Custom parts flash first without affecting the result. With a preset, every part flashes and
    /// the Easing of the last one is returned, or null when the list is empty. Without a preset,
    /// the puppet animator's object, then the custom mesh, then the whole GameObject is flashed.
    /// </summary>
    public Easing flashCharacter(float period, Color flashColor, string curve, bool forceOverride)
    {
        if (customPartsToFlash)
        {
            for (int i = 0; i < customPartsToFlash.partsToFlash.Count; i++)
                UtilityMethods.flashToColor(customPartsToFlash.partsToFlash[i], new Color(0f, 0f, 0f, 0f), flashColor, period, curve, forceOverride, string.Empty);
        }

        if (characterPreset != null)
        {
            List<GameObject> parts = characterPreset.getCharacterParts();
            for (int i = 0; i < parts.Count; i++)
            {
                if (i == parts.Count - 1)
                    return UtilityMethods.flashToColor(parts[i], new Color(0f, 0f, 0f, 0f), flashColor, period, curve, forceOverride, string.Empty);
                UtilityMethods.flashToColor(parts[i], new Color(0f, 0f, 0f, 0f), flashColor, period, curve, forceOverride, string.Empty);
            }
        }
        else
        {
            if (characterPrefab.puppetAnimator != null)
                return UtilityMethods.flashToColor(characterPrefab.puppetAnimator.gameObject, new Color(0f, 0f, 0f, 0f), flashColor, period, curve, forceOverride, string.Empty);

            if (characterPrefab.customFlashingMesh != null)
                return UtilityMethods.flashToColor(characterPrefab.customFlashingMesh, new Color(0f, 0f, 0f, 0f), flashColor, period, curve, forceOverride, string.Empty);

            return UtilityMethods.flashToColor(gameObject, new Color(0f, 0f, 0f, 0f), flashColor, period, curve, forceOverride, string.Empty);
        }

        return null;
    }

    /// <summary>
    /// The component type is the name plus "Script", for example "Burn" becomes BurnScript,
    /// resolved with Type.GetType. It is registered on this object's first CharacterController.
    /// </summary>
    public PerkScript addPerkScript(string scriptName, CharacterController trueDealer)
    {
        PerkScript script = gameObject.AddComponent(Type.GetType(scriptName + "Script")) as PerkScript;
        GetComponent<CharacterController>().attachedPerkScripts.Add(script);
        script.trueDealer = trueDealer;
        return script;
    }

    /// <summary>
    /// Looks the component up by the same "Script" suffix. Destroy takes effect at the end of the
    /// frame, after the list entry is already gone.
    /// </summary>
    public void removePerkScript(string scriptName)
    {
        PerkScript script = gameObject.GetComponent(scriptName + "Script") as PerkScript;
        attachedPerkScripts.Remove(script);
        Destroy(script);
    }

    public void removePerkScript(PerkScript objectToRemove)
    {
        attachedPerkScripts.Remove(objectToRemove);
        Destroy(objectToRemove);
    }

    /// <summary>
    /// When no source unit is given, the target's own controller becomes the dealer.
    /// </summary>
    public static void addPerkScript(string scriptName, RPGUnit targetRpgUnit, RPGUnit sourceRpgUnit)
    {
        GameObject target = targetRpgUnit.parentGameUnit.gameObject;
        PerkScript script = target.AddComponent(Type.GetType(scriptName + "Script")) as PerkScript;
        target.GetComponent<CharacterController>().attachedPerkScripts.Add(script);

        if (sourceRpgUnit == null)
            sourceRpgUnit = targetRpgUnit;

        script.trueDealer = sourceRpgUnit.parentGameUnit.gameObject.GetComponent<CharacterController>();
    }

    public static void removePerkScript(string scriptName, RPGUnit targetRpgUnit)
    {
        GameObject target = targetRpgUnit.parentGameUnit.gameObject;
        PerkScript script = target.GetComponent(scriptName + "Script") as PerkScript;
        target.GetComponent<CharacterController>().attachedPerkScripts.Remove(script);
        Destroy(script);
    }

    /// <summary>
    /// Called during deactivation. Destroy removes the components at the end of the frame.
    /// </summary>
    private void clearPerkScripts()
    {
        foreach (PerkScript script in attachedPerkScripts)
        {
            Destroy(script);
        }
    }

    /// <summary>
    /// A kamikaze death clears the loot category in both stat sets and dies with denyPreDeath set.
    /// Otherwise it goes through suicideCharacter and the damage pipeline.
    /// </summary>
    [LogicEngineMethod(null, new string[] { })]
    public void suicide(bool kamikaze, LEBCallMethod.MessageCallback callback)
    {
        if (kamikaze)
        {
            if (isDead())
                return;

            connector.gameUnit.rpgUnit.objectStats["Fixed"]["dropLootCategory"].asString = null;
            connector.gameUnit.rpgUnit.computedStats["Fixed"]["dropLootCategory"].asString = null;
            die(null, true);
        }
        else
            suicideCharacter();
    }

    /// <summary>
    /// An invulnerable receiver dies directly. Otherwise hidden damage of maxHP + 1 is applied, for
    /// example 121 for a maxHP of 120. A character without a damage receiver is left alive.
    /// </summary>
    public void suicideCharacter(bool immediate = false)
    {
        if (isDead())
            return;

        if (damageReceiver != null)
        {
            if (damageReceiver.invulnerable)
                die(null, immediate);
            else
                damageReceiver.applyHiddenDamage(maxHealthPoints + 1, this);
        }
    }

    /// <summary>
    /// No spawn room counts as inside. The room covers x from its position to position plus width,
    /// and z likewise with height. A room at (10,0,20), 8 wide and 6 high, covers x 10 to 18 and z
    /// 20 to 26. Rect.Contains includes the lower edges and excludes the upper ones.
    /// </summary>
    public bool isInSpawnRoom()
    {
        if (spawnRoom == null)
            return true;

        Vector3 roomPosition = spawnRoom.transform.position;
        Rect roomRect = new Rect(new Vector2(roomPosition.x, roomPosition.z), new Vector2(spawnRoom.metadata.width, spawnRoom.metadata.height));
        Vector3 position = transform.position;
        return roomRect.Contains(new Vector2(position.x, position.z));
    }

    /// <summary>
    /// Resolves the root object of the collider, so contact with any child collider of another
    /// character reaches onBodyContactWithCharacter.
    /// </summary>
    private void OnTriggerEnter(Collider coll)
    {
        CharacterController contact = SceneManager.Self.GetRootGameObject(coll.transform).GetComponent<CharacterController>();
        if (contact == null)
            return;

        onBodyContactWithCharacter(contact);
    }

    /// <summary>
    /// Lifecycle: initAction binds the controller and optionally the equipped item, startAction
    /// checks and begins, handleAction runs each step, finishAction charges and reports, and
    /// resetAction clears flags.
    /// </summary>
    public abstract class Action
    {
        public delegate void OnActionEvent();

        public OnActionEvent onActionAborted;
        public OnActionEvent onActionCompleted;
        public OnActionEvent onActionFailed;

        private string _nameId, _descriptionId;


        /// <summary>
        /// The setter stores a catalog key, for example "Fireball" becomes Fireball_Super_Name. The
        /// getter looks it up on every read.
        /// </summary>
        public string abilityName
        {
            get { return CatalogManager.Self[_nameId]; }
            set { _nameId = value + "_Super_Name"; }
        }

        public string abilityDescription
        {
            get { return CatalogManager.Self[_descriptionId]; }
            set { _descriptionId = value + "_Super_Desc"; }
        }

        /// <summary>
        /// Turns &lt;br&gt; into newlines and replaces [mana] with the whole-number mana cost
        /// wrapped in the color tags shown, for example a cost of 25.
        /// </summary>
        public virtual string getComputedDescription()
        {
            string res = abilityDescription;
            res = res.Replace("<br>", "\n");
            res = res.Replace("[mana]", "[0072BC]" + manaCost.ToString("0") + "[-]");

            return res;
        }

        public GameUnitConnector itemConnector;
        public CharacterController controller;

        public PlayerController _playerController;
        public NPCController _npcController;

        /// <summary>
        /// The cast is cached only once it succeeds, so a controller of another type is cast again
        /// on each read and yields null.
        /// </summary>
        public PlayerController playerController
        {
            get
            {
                if (_playerController == null)
                {
                    _playerController = controller as PlayerController;
                }
                return _playerController;
            }
        }

        public NPCController npcController
        {
            get
            {
                if (_npcController == null)
                {
                    _npcController = controller as NPCController;
                }
                return _npcController;
            }
        }



        //action
        public bool movementLocked;
        public bool animStateBusy;
        public bool actionIsActive;
		private bool actionInitialized;

        protected LocalizedArea usageLocalizedArea;

        protected bool hasActionBeenPayed;

        public string itemActionSfx
        {
            get
            {
                if (itemConnector == null)
                    return null;
                return itemConnector["Fixed"]["actionSfx"].asString;
            }
        }

        public string itemActionGfx
        {
            get
            {
                if (itemConnector == null)
                    return null;
                return itemConnector["Fixed"]["actionGfx"].asString;
            }
        }

        /// <summary>
        /// Splits the comma list of hit tags and translates it relative to the controller's own
        /// game unit.
        /// </summary>
        public string[] itemHitTags
        {
            get { return DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit, itemConnector["Fixed"]["actionHitTags"].asString.Split(new[] {","}, StringSplitOptions.None)); }
        }

        public float itemBaseCooldown
        {
            get { return (itemConnector["Fixed"]["actionCooldown"].asFloat); }
        }

        /// <summary>
        /// Players weight each power stat. For example, mulCombat 0.5 with combat 40 plus mulMagic
        /// 0.2 with magic 10 gives 22. Others multiply the summed weights by enemyPower, for
        /// example 0.7 x 100 = 70.
        /// </summary>
        public float itemStatMultiplier
        {
            get
            {
                if (controller.characterType == CharacterType.Player)
                {
                    return
                        (itemConnector["Fixed"]["mulCombat"].asFloat*controller.combatPower +
                         itemConnector["Fixed"]["mulTactical"].asFloat*controller.tacticalPower +
                         itemConnector["Fixed"]["mulMagic"].asFloat*controller.magicPower);
                }
                else
                {
                    return
                        (itemConnector["Fixed"]["mulCombat"].asFloat +
                         itemConnector["Fixed"]["mulTactical"].asFloat +
                         itemConnector["Fixed"]["mulMagic"].asFloat)*(controller.enemyPower);
                }
            }
        }

        public int itemTier
        {
            get { return (itemConnector["Fixed"]["Tier"].asInt); }
        }

        /// <summary>
        /// For example, actionDamage 10 plus a multiplier of 22 gives 32.
        /// </summary>
        public int itemBaseDamage
        {
            get { return (itemConnector["Fixed"]["actionDamage"].asInt + Mathf.RoundToInt(itemStatMultiplier)); }
        }

        public int itemBaseStun
        {
            get { return (itemConnector["Fixed"]["actionStun"].asInt); }
        }

        public float itemStopTimeInflicted
        {
            get { return (itemConnector["Fixed"]["stopTime"].asFloat); }
        }

        /// <summary>
        /// Negative action power is treated as 0.
        /// </summary>
        public float itemBasePower
        {
            get
            {
                if (itemConnector["Fixed"]["actionPower"].asFloat > 0)
                    return (itemConnector["Fixed"]["actionPower"].asFloat);
                else
                    return 0;
            }
        }

        /// <summary>
        /// For example, an item cost of 40 with a modifier of 0.75 rounds to 30.
        /// </summary>
        protected int discountedItemManaCost
        {
            get
            {
                return (Mathf.RoundToInt(itemConnector["Fixed"]["manaCost"].asInt*
                                         controller.connector["StatsTier0"]["itemManaCostModifier"].asFloat));
            }
        }

        /// <summary>
        /// Actions with an item use the item's discounted cost. The others use their own
        /// actionManaCost, discounted by the super modifier.
        /// </summary>
        public int manaCost
        {
            get
            {
                if (itemConnector != null)
                    return (discountedItemManaCost);
                else
                    return (discountedActionManaCost);
            }
        }

        public float itemBaseAreaOfEffect
        {
            get { return (itemConnector["Fixed"]["actionAreaOfEffect"].asFloat); }
        }

        public string itemBaseElement
        {
            get { return (itemConnector["Fixed"]["element"].asString); }
        }

        public string itemOnHitPerks
        {
            get { return (itemConnector["Fixed"]["onHitPerks"].asString); }
        }

        public string itemSpawnBullet
        {
            get { return (itemConnector["Fixed"]["spawnBullet"].asString); }
        }


        /// <summary>
        /// The controller is set only the first time. Item actions bind to the current Equipment
        /// slot 1 item if they have none yet, and non-item actions drop any item. The subclass hook
        /// runs before the initialized flag is set.
        /// </summary>
        public void initAction(CharacterController _controller, bool isActionFromItem)
        {
            if (controller == null)
                controller = _controller;
            if (isActionFromItem)
            {
                if (itemConnector == null && controller.getEquipmentItem() != null)
                {

                    itemConnector = controller.getEquipmentItem().connector;
                }
            }
            else
            {
                itemConnector = null;
            }


		

            _initAction();

            actionInitialized=true;
        }

        protected virtual void _initAction()
        {
        }

        /// <summary>
        /// Refuses to start before initialization. The busy and active flags are set before the
        /// checks, so an aborted start leaves them set until resetAction. Non-players always pass
        /// the prerequisite check, so the feedback call only runs for players.
        /// </summary>
        public bool startAction()
        {
            hasActionBeenPayed = false;
            
            
            if (!actionInitialized)
            {
                Debug.LogError("Action "+this.GetType().ToString()+" has not been initialized. Aborted");
                return false;
            }

            animStateBusy = true;
            actionIsActive = true;

            bool allowStart = _allowStartAction();
            if (!checkActionActivationPrerequisites())
            {
                playerController.actionPrerequisitesNotMetFeedback();
                allowStart = false;
            }

            if (!allowStart)
            {

                if (onActionAborted != null) onActionAborted();
            }

            else
            {
                _startAction();
            }

           

            return allowStart;
        }

        protected virtual bool _allowStartAction()
        {
            return true;
        }

        protected virtual void _startAction()
        {
        }

        

        public void handleAction()
        {
            _handleAction();
        }

        protected virtual void _handleAction()
        {
        }

        /// <summary>
        /// Charges the activation price at most once per start, then raises the completed or failed
        /// callback.
        /// </summary>
        public void finishAction(bool actionFulfilled = true)
        {
            if(!hasActionBeenPayed)
                payActionActivationPrice();
            if (actionFulfilled)
            {
                if (onActionCompleted != null)
                    onActionCompleted();
            }
            else
            {
                if (onActionFailed != null)
                    onActionFailed();
            }
            
        }



        /// <summary>
        /// Clears the action flags and hides both auras before the subclass reset.
        /// </summary>
        public void resetAction()
        {
            movementLocked = false;
            animStateBusy = false;
            actionIsActive = false;


            if (controller.characterPrefab.yellowSpikedAura != null)
                controller.characterPrefab.yellowSpikedAura.SetActive(false);
            if (controller.characterPrefab.laserSunAura != null)
                controller.characterPrefab.laserSunAura.SetActive(false);

            _resetAction();
        }

        protected virtual void _resetAction()
        {
        }

        public virtual void onCharacterContact(CharacterController player)
        {
        }

        public virtual bool isTargetAllowed(CharacterController target)
        {
            return true;
        }

        public LocalizedArea getUsageLocalizedArea()
        {
            return usageLocalizedArea;
        }

        /// <summary>
        /// Actions without an item are expected to override this. The base logs an error and costs
        /// nothing.
        /// </summary>
        protected virtual int actionManaCost
            {
            get
                {
                Debug.LogError("Non-Item action has zero cost, did you forget to override the Mana Cost ?");
                return 0;
                }
            }

        private int discountedActionManaCost
        {
            get
            {
                return (Mathf.RoundToInt(actionManaCost*
                                         controller.connector["StatsTier0"]["superManaCostModifier"].asFloat));
            }
        }


        
        /// <summary>
        /// Marks the action as paid for everyone, but only players lose mana, and only when the
        /// cost is positive.
        /// </summary>
        public void payActionActivationPrice()
        {
            hasActionBeenPayed = true;
            if (controller.characterType != CharacterType.Player)
                return;
            if (manaCost > 0)
            {
                controller.manaPoints -= manaCost;
                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Mana_Spent", controller.transform.position);
            }
        }


        /// <summary>
        /// Non-players and players with infinite mana always pass. Otherwise current mana must
        /// cover the cost, for example 20 against 25 fails.
        /// </summary>
        public bool checkActionActivationPrerequisites()
        {
            if (controller.characterType != CharacterType.Player || playerController.infiniteMana)
                return true;
            return (controller.manaPoints >= manaCost);
        }
    }
}
