/*
 * Drives a pickable, throwable scene object, or a character being carried, through idle, locked,
 * picked, flying, dropping and drowning states, and keeps static registries of object categories
 * and shop entries that the register methods fill. Pick, throw and drop calls set the state;
 * _Update advances the timed states each frame, while the trigger and collision callbacks turn
 * flight hits into damage, explosions, wall bounces or landings that end in switchToIdle. When a
 * CharacterController sits on the same object, animator flags, flying, stun and the liquid contact
 * effect are routed to it instead of to local fields. Visibility from the tile map decides
 * targeting-list membership and physics freezing, and the pool activation and deactivation
 * handlers reset per-use state so a reused instance starts clean.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ObjectController : GenericController
{
    /// <summary>
    /// One entry of a category list: a game unit id plus its challenge points, as passed to
    /// registerToCategory.
    /// </summary>
    public struct ObjectMetadata
    {
        public string id;
        public int challengePoints;

        public ObjectMetadata(string _id, int _challengePoints)
        {
            id=_id;
            challengePoints=_challengePoints;
        }
    }

    /// <summary>
    /// One shop entry for a mode, built by registerToShop; the same unit gets one ShopObject per
    /// mode it lists.
    /// </summary>
    public struct ShopObject
    {
        public string id;
        public int rarity;// rarity is inverted in the gspreadsheet: rarity 1 > legendary (x0.001), 2 > epic (.01), 3 > rare (.03), 4> common (.10), everything else is silver

        public ShopObject(string _id, int _rarity)
        {
            id=_id;
            rarity=_rarity;
        }
    }

    public delegate void OnEvent();

    public bool doNotRegisterInTargetingLists = false;
    public Transform spawnHook;

    /// <summary>
    /// Read in Awake; when present, its collider replaces the object's own BoxCollider and its
    /// layer is the one changed on lock.
    /// </summary>
    CharacterPrefab characterPrefab;//associated character prefab, if any

    /// <summary>
    /// Static and shared by every instance, keyed by category name; entries are only ever appended,
    /// so registering the same unit twice lists it twice.
    /// </summary>
    private static Dictionary<string, List<ObjectMetadata>> categories=new Dictionary<string, List<ObjectMetadata>>();
    /// <summary>
    /// Static map from mode name to shop entries, filled by registerToShop; one unit appears under
    /// every mode in its comma list.
    /// </summary>
    public static Dictionary<string, List<ShopObject>> shopObjects=new Dictionary<string, List<ShopObject>>();

    public EatableBehaviour _eatableBehaviour;
    /// <summary>
    /// Caches the EatableBehaviour lookup on first read; Start also fills the cache directly.
    /// </summary>
    public EatableBehaviour eatableBehaviour
    {
        get{ 
            if(_eatableBehaviour==null)
            {
                _eatableBehaviour=GetComponent<EatableBehaviour>();
            }
            return _eatableBehaviour;
        }
    }

    public BoxCollider boxCollider;
    public Vector3 boxColliderOriginalSize;
    public float boxColliderResizeSpeed;

    /// <summary>
    /// Scale factor applied to boxColliderOriginalSize; 1.0 means full size, and _FixedUpdate grows
    /// any smaller value back toward 1.
    /// </summary>
    private float _boxColliderCurrentSize=1.0f;
    /// <summary>
    /// The setter writes straight to boxCollider.size, so it needs boxCollider to be assigned.
    /// Example: original size (1, 2, 1) and value 0.5 give a collider of (0.5, 1, 0.5).
    /// </summary>
    public float boxColliderCurrentSize
    {
        get
        {
            return _boxColliderCurrentSize;
        }
        set
        {
            _boxColliderCurrentSize=value;
            boxCollider.size=boxColliderOriginalSize*_boxColliderCurrentSize;
        }
    }

    /// <summary>
    /// A carried character is always Slowed; an object without connector data is None; otherwise
    /// the "Fixed"/"impairment" string is parsed, with a null value treated as Slowed. Enum.Parse
    /// is case-sensitive and throws for a name that is not a CarryImpairment member.
    /// </summary>
    public CarryImpairment myCarriedImpairment
    {
        get
        {
            if(characterController!=null)
            {
                return CarryImpairment.Slowed;
            }
            else if(connector==null)
            { 
                return CarryImpairment.None;
            }
            else
            {
                string value=connector["Fixed"]["impairment"].asString;
                if(value==null)
                {
                    return CarryImpairment.Slowed;
                }
                return (CarryImpairment)System.Enum.Parse(typeof(CarryImpairment), value);
            }
        }
    }

    /// <summary>
    /// Seconds a dropMe fall lasts; _Update divides elapsedTime by it to get drop progress.
    /// </summary>
    public float dropTime;
    /// <summary>
    /// Offset from the object position where splash effects are spawned when it enters liquid.
    /// </summary>
    public Vector3 smokePuffOffset;
    public float smokePuffRandomRot;

    public enum CarryImpairment
    {
        None,
        Slowed
    }

    /// <summary>
    /// Current phase of the object; most callbacks and the _Update switch branch on it.
    /// </summary>
    private ObjectState state;
    public Transform shadow;
    //object dropping stuff
    [HideInInspector]
    public CharacterController whoThrows;
    [HideInInspector]
    public CharacterController myPicker;
    /// <summary>
    /// Filled lazily in _Update the first time it runs in play mode, so it can still be null during
    /// Awake and Start.
    /// </summary>
    public CharacterController characterController;//is there a characterController associated? look for it later if you do not see it. 

    [HideInInspector]
    public ObjectSpawnManager mySpawner;

    /// <summary>
    /// Seconds since a throw or drop started; only the dropping branch of _Update advances and
    /// reads it.
    /// </summary>
    [HideInInspector]
    public float elapsedTime;
    public ThrowBehaviour throwBehaviour;

    //Game unit and metdata do no reflect if the object belongs to a group defined in an rpgunit - update when needed
    public GUMetadata metaDataUsed;
    /// <summary>
    /// Set by create only when the object has a spawnHook.
    /// </summary>
    public GameUnit myGameUnit;

    /// <summary>
    /// Guards the one-time CharacterController lookup in _Update.
    /// </summary>
    private bool _init=false;
    public Transform pickPoint;

    /// <summary>
    /// Slot holding the object while it is locked; its presence also stops switchToIdle and
    /// resetInitialization from overwriting the locked state.
    /// </summary>
    public ObjectStandLockSlot lockSlot;

    private Rigidbody _rigidbody;
    /// <summary>
    /// Returns the Rigidbody cached in Awake; callers assume one exists.
    /// </summary>
    Rigidbody rigidbody
    {
        get
        {
            return _rigidbody;
        }
    }

    PerspectiveScaleFixer perspectiveScaleFixer;
    public DamageDealer damageDealer;

    /// <summary>
    /// Becomes true at the end of Start; collision callbacks ignore hits before that, and
    /// onObjectActivated only resets initialization after it.
    /// </summary>
    private bool alreadyInitialized=false;
    /// <summary>
    /// When true, flight hits deal no damage and impacts are handled as bounces or landings
    /// instead.
    /// </summary>
    public bool noDmgFlight=false;

    /// <summary>
    /// Caches sibling components and freezes physics so the object does not fall before it is
    /// placed or thrown.
    /// </summary>
    private void Awake()
    {
        _rigidbody=GetComponent<Rigidbody>();
        characterPrefab=GetComponent<CharacterPrefab>();
        throwBehaviour=GetComponent<ThrowBehaviour>();
        perspectiveScaleFixer=GetComponent<PerspectiveScaleFixer>();

        if(_rigidbody!=null)
        {
            _rigidbody.isKinematic=true;
        }
    }

    /// <summary>
    /// Element name of the liquid the object is sinking in; it builds the Splash and Contact prefab
    /// names in the drowning branch.
    /// </summary>
    private string drowningElement=string.Empty;
    /// <summary>
    /// 100 is the idle sentinel for the drowning countdown; once drowning starts it holds the
    /// seconds left before the unit is removed.
    /// </summary>
    float killingStartTime=100.0f;

    /// <summary>
    /// Start expects a PooledObjectControllerBehaviour on the same GameObject and subscribes to its
    /// activation and deactivation so pooled reuse resets this controller.
    /// </summary>
    void Start()
    {
        PooledObjectControllerBehaviour pooledObject=GetComponent<PooledObjectControllerBehaviour>();
        pooledObject.onActivation+=onObjectActivated;
        pooledObject.onDeactivation+=onObjectDeactivated;

        initLootSystem();
        alreadyInitialized=true;

        // A character prefab's collider is cast with as, so a non-box character collider leaves
        // boxCollider null and disables the resize logic.
        if(characterPrefab!=null)
        {
            boxCollider=characterPrefab.characterCollider as BoxCollider;
        }
        else
        {
            boxCollider=GetComponent<BoxCollider>();
        }

        // Records the authored size once, since later resizing multiplies this baseline.
        if(boxCollider!=null)
        {
            boxColliderOriginalSize=boxCollider.size;
        }

        // Registers this Rigidbody with the gameplay manager; _OnDestroy unregisters it.
        GamePlayManager.registerRigidbody(GetComponent<Rigidbody>(), true);
        _eatableBehaviour=GetComponent<EatableBehaviour>();

        // Throwables need a DamageDealer for throwMe and the hit code, so one is added here when
        // none was assigned in the inspector.
        if(damageDealer==null)
        {
            damageDealer=DamageDealer.addDamageDealer(gameObject, DamageDealerTypes.Throwable);
        }

        resetInitialization();
    }

    /// <summary>
    /// Reads the drop loot category from the unit's rpg stats when a game unit with an rpg unit
    /// exists, and prepares that drop preset.
    /// </summary>
    public void initLootSystem()
    {
        string lootCategory=null;

        //First, check in the rpgunit for a loot category specified, after we create the rpgUnit itself!
        if(myGameUnit!=null&&myGameUnit.rpgUnit!=null)
        {
            lootCategory=myGameUnit.rpgUnit.objectStats["Fixed"]["dropLootCategory"].asString;
        }

        if(lootCategory!=string.Empty)
        {
            DropPreset.prepareDropPreset(lootCategory);
        }
    }

    /// <summary>
    /// Creates the category list on first use, then appends the unit with its challenge points.
    /// </summary>
    public static void registerToCategory(string gameUnit, string category, int challengePoints)
    {
        if(!categories.ContainsKey(category))
        {
            categories.Add(category, new List<ObjectMetadata>());
        }

        categories[category].Add(new ObjectMetadata(gameUnit, challengePoints));
    }

    /// <summary>
    /// Split does not trim, so "a, b" registers under "a" and " b". Example: modes "story,arena"
    /// adds the same ShopObject to the lists for both "story" and "arena".
    /// </summary>
    public static void registerToShop(string gameUnit, string modes, int rarity)
    {
        string[] modesParsing=modes.Split(',');

        for(int i=0;i<modesParsing.Length;i++)
        {
            if(!shopObjects.ContainsKey(modesParsing[i]))
            {
                shopObjects.Add(modesParsing[i], new List<ShopObject>());
            }

            shopObjects[modesParsing[i]].Add(new ShopObject(gameUnit, rarity));
        }
    }

    /// <summary>
    /// Builds an unlockable entry and appends it to the shared unlockable list; the mode and type
    /// strings must match enum names exactly or Enum.Parse throws.
    /// </summary>
    public static void registerUnlockable(string gameUnit, string group, string mode, string type, int unlockCost)
    {
        var item=new UnlockableItemsManager.Item();
        item.id=gameUnit;
        item.mode=(UnlockableItemsManager.Item.Mode)System.Enum.Parse(typeof(UnlockableItemsManager.Item.Mode), mode);
        item.type=(UnlockableItemsManager.Item.Type)System.Enum.Parse(typeof(UnlockableItemsManager.Item.Type), type);
        item.cost=unlockCost;

        // Character unlockables take their store icon from the character preset's head.
        if(item.type==UnlockableItemsManager.Item.Type.character)
        {
            item.storeIcon=CharacterPresetManager.Self.getPreset(gameUnit).head;
        }

        //group is really only used to build the folder structure from its editor.
        UnlockableItemsManager.Self.items.Add(item);
    }

    /// <summary>
    /// Returns the live registry list, not a copy, so changes made by callers change the registry;
    /// an unknown category gives null.
    /// </summary>
    public static List<ObjectMetadata> getObjectListByCategory(string category)
    {
        if(!categories.ContainsKey(category))
        {
            return null;
        }
        return categories[category];
    }

    /// <summary>
    /// Copies the category keys into a new array, in dictionary enumeration order.
    /// </summary>
    public static string[] getObjectCategories()
    {
        string[] categoriesToReturn=new string[categories.Keys.Count];
        categories.Keys.CopyTo(categoriesToReturn, 0);
        return categoriesToReturn;
    }

    /// <summary>
    /// Spawns the unit, then shifts it so the spawnHook, not the pivot, ends up at the requested
    /// position. Example: hook at local (0, 0.5, 0) and position (3, 0, 2) move the object to (3,
    /// -0.5, 2), putting the hook at (3, 0, 2) when the object is unrotated and unscaled.
    /// </summary>
    public static GameUnit create(GUMetadata metadata, Vector3 position, RoomBehaviour room=null)
    {
        GameUnit unit=SceneManager.Self.AddGameUnit(metadata.id, position, Quaternion.identity);
        if(unit==null)
        {
            Debug.LogError(("GU: "+metadata.id));
        }
        ObjectController oc=unit.connector.GetComponent<ObjectController>();

        Vector3 hookPoint=Vector3.zero;
        if(oc!=null&&oc.spawnHook!=null)
        {
            hookPoint=oc.spawnHook.localPosition;
            oc.myGameUnit=unit;
            oc.metaDataUsed=metadata;
        }

        unit.connector.gameObject.transform.position-=hookPoint;

        // Room registration needs both a room and an ObjectController on the spawned unit.
        if(room!=null&&oc!=null)
        {
            room.registerObject(unit.connector.gameObject);
        }

        return unit;
    }

    /// <summary>
    /// Returns the slot only while locked, so a slot left over from an earlier state is not handed
    /// out.
    /// </summary>
    public ObjectStandLockSlot getLockSlot()
    {
        if(state==ObjectState.locked)
        {
            return lockSlot;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Locking freezes physics and moves the collider to the pickable layer, on the character
    /// collider when there is one, so the object can still be picked from the slot.
    /// </summary>
    public void setLockState(ObjectStandLockSlot slot)
    {
        lockSlot=slot;
        state=ObjectState.locked;
        rigidbody.isKinematic=true;
        if(characterPrefab!=null&&characterPrefab.characterCollider!=null)
        {
            characterPrefab.characterCollider.gameObject.layer=GameOptions.pickableLayer;
        }
        else
        {
            gameObject.layer=GameOptions.pickableLayer;
        }
    }

    /// <summary>
    /// Does nothing unless a slot is held; otherwise it returns to idle and re-enables physics.
    /// </summary>
    public void resetLockState()
    {
        if(lockSlot==null)
        {
            return;
        }

        lockSlot=null;
        state=ObjectState.idle;
        rigidbody.isKinematic=false;
    }

    /// <summary>
    /// Runs when the pool reuses this instance: it drops the cached connector, leaves any lock, and
    /// freezes physics.
    /// </summary>
    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        _connector=null;
        resetLockState();

        if(alreadyInitialized)
        {
            resetInitialization();
        }

        rigidbody.isKinematic=true;

        // Deferred one frame so velocity set by the spawner after activation is seen; a moving
        // object is then treated as flying without damage.
        Easing.easeNextFrame("",(es) => {

            if(rigidbody!=null)
            {
                if(rigidbody.velocity.sqrMagnitude>0.0f)
                {
                    setNoDmgFlight();
                }
            }

            initLootSystem();
        }, RenderTimerType.UnityUpdate);

        myPicker=null;
        // Starting invisible makes the next visible frame in _alwaysUpdate count as a change and
        // register the object in the targeting lists again.
        visible=false;
    }

    /// <summary>
    /// Returns to idle unless locked; plain objects without a character prefab restart their idle
    /// bounce.
    /// </summary>
    public void resetInitialization()
    {
        if(lockSlot==null)
        {
            state=ObjectState.idle;
        }

        if(characterPrefab==null && perspectiveScaleFixer!=null)
        {
            perspectiveScaleFixer.startBouncing();
        }
    }

    /// <summary>
    /// Ties the object to its spawner and reports the creation; _OnDestroy reports the matching
    /// destruction.
    /// </summary>
    public void initMe(ObjectSpawnManager spawner)
    {
        mySpawner=spawner;
        mySpawner.objectCreated();
    }

    /// <summary>
    /// Returns false and changes nothing when the object is locked and its slot refuses the unlock.
    /// Otherwise it leaves any zone, clears flight and liquid state, freezes physics, hides the
    /// shadow and enters picked.
    /// </summary>
    public bool pickMe(CharacterController picker)
    {
        //if we're requesting to pick a locked object
        if(state==ObjectState.locked && lockSlot && !lockSlot.requestUnlock(picker))
        {
            return false;
        }

        // something overridden might call this - is the object in a zone? (should be a FSM!!)
        if (onRemovedFromZone != null) {
            onRemovedFromZone();
        }

        noDmgFlight=false;
        clearLiquidContactEffect();
        // A carried character is marked flying with the carried animator flag set and flying
        // cleared; a player also gets stun recovery back.
        if(characterController!=null)
        {
            characterController.flying=true;

            if(characterController.characterType==CharacterController.CharacterType.Player)
            {
                characterController.stunRecoveryDisabled=false;
            }

            characterController.animatorSetBool("carried", true);
            characterController.animatorSetBool("flying", false);
        }
        else if(perspectiveScaleFixer!=null)
        {
            perspectiveScaleFixer.stopBouncing();
        }

        rigidbody.isKinematic=true;
        
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "liftObject", transform, EvilAudioManager.LoopType.NoLoop);

        if(shadow!=null)
        {
            shadow.gameObject.SetActive(false);
        }

        state=ObjectState.picked;
        // A previous holder is told to release the object before the new picker takes it over.
        if(myPicker!=null)
        {
            myPicker.releaseObject();
        }
        myPicker=picker;

        return true;
    }

    //summon Arrows have no damage in flight so they do not excess despite not having a throwing character as parent! I'm sorry :(((((
    public void setNoDmgFlight()
    {
        noDmgFlight=true;
        state=ObjectState.flying;
    }

    /// <summary>
    /// Stays false from throwMe until the thrower's collider leaves this trigger; until then
    /// trigger hits on the thrower are ignored so the object does not hit the one who threw it.
    /// </summary>
    private bool whoThrowsTriggerExit;

    /// <summary>
    /// Recycles the liquid contact effect through the EffectRecycler in its children and clears the
    /// slot, which may belong to the character.
    /// </summary>
    void clearLiquidContactEffect()
    {
        if(currentLiquidContactEffect!=null)
        {
            currentLiquidContactEffect.GetComponentInChildren<EffectRecycler>().recycleMe();
            currentLiquidContactEffect=null;
        }
    }

    /// <summary>
    /// Sets all flight state before starting the throw: the shadow is shown, the timer reset,
    /// physics enabled, and damage credited to the thrower. damageDealer and throwBehaviour must
    /// both be set.
    /// </summary>
    public void throwMe(Vector3 direction, float throwDistance, CharacterController thrower)
    {

        whoThrowsTriggerExit=false;
        if(shadow!=null)
        {
            shadow.gameObject.SetActive(true);
        }
        elapsedTime=0.0f;
        state=ObjectState.flying;
        whoThrows=thrower;
        myPicker=null;
        if(characterController!=null)
        {
            characterController.flying=true;
            characterController.animatorSetBool("flying", true);
            characterController.animatorSetBool("carried", false);
        }
        rigidbody.isKinematic=false;

        damageDealer.trueDealer=thrower;
        throwBehaviour.startObjectThrow(direction, throwDistance);
    }

    /// <summary>
    /// Starts the timed fall that the dropping branch of _Update animates; the drop ends in
    /// switchToIdle once progress reaches 1.
    /// </summary>
    public void dropMe()
    {
        rigidbody.isKinematic=false;
        if(shadow!=null)
        {
            shadow.gameObject.SetActive(true);
        }
        elapsedTime=0.0f;
        state=ObjectState.dropping;
        myPicker=null;
    }

    //use this on death to stop the object immediately
    public void stop()
    {
        switchToIdle();
    }

    float lastDustPuffTime;

    /// <summary>
    /// Only counts during flight, marking that the object has cleared its thrower.
    /// </summary>
    void OnTriggerExit(Collider coll)
    {
        if(state==ObjectState.flying)
        {
            CharacterController otherChar=SceneManager.Self.GetRootGameObject(coll.transform).GetComponent<CharacterController>();

            if(otherChar==whoThrows)
            {
                whoThrowsTriggerExit=true;
            }
        }
    }
    /// <summary>
    /// Frame number of the last handled hit; a second trigger or collision in the same frame is
    /// skipped, so one impact is not processed twice.
    /// </summary>
    int doneForThisFrame;
    void OnTriggerEnter(Collider coll)
    {
        

        //avoid issues with deferred calls if not yet initialized
        if(killing || !alreadyInitialized)
        {
            return;
        }
        // Any live EditorGui instance turns off trigger handling.
        if(EditorGui.Self!=null)
        {
            return;
        }

        // BEWARE: ANY OBJECT FLYING INSIDE A WALL WILL TRIGGER ENTER ON EVERY SINGLE FRAME CAUSING NO COLLISION AT ALL
        if(state!=ObjectState.flying)
        {
            return;
        }

        // Liquid hits: plain objects start drowning, characters that cannot walk on the element go
        // idle, and characters that can walk on it are passed on as a collision with no contact
        // data.
        if(coll.gameObject.layer==GameOptions.liquidLayer)
        {
            TileMap3dManager.Tile tile=TileMap3dManager.Self.getTileFromCollider(coll);

            if(tile!=null)
            {
                RPGUnit materialRpg=TilesMaterialManager.getMaterialRpgUnit(tile.material);
                string element=materialRpg.computedStats["Material"]["element"].asString;
                bool drown=false;
                if(characterController==null)
                {
                    drown=true;
                    if(throwBehaviour!=null)
                    {
                        throwBehaviour.onLiquidCollision();
                    }
                    state=ObjectState.drowning;
                }
                else
                {
                    if(!characterController.damageReceiver.isElementWalkable(element))
                    {
                        drown=true;
                        throwBehaviour.onLiquidCollision();
                        switchToIdle();
                    }
                    else
                    {
                        // With a null collision, OnCollisionEnter uses the object position as the
                        // contact point and takes its landing path.
                        OnCollisionEnter(null);
                        return;
                    }
                }
                if(drown)
                {
                    drowningElement=element;
                    // Prefab and sound names are built from the element. Example: an element
                    // "Water" spawns "StaticObjects/Effects/WaterSplash".
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/"+element+"Splash", transform.position+smokePuffOffset);
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", element+"Splash", transform, EvilAudioManager.LoopType.NoLoop);
                }
            }
            doneForThisFrame=Time.frameCount;
        }
        else
        {// we are colliding with a g.u. while flying

            if(noDmgFlight)
            {
                return;
            }

            if(doneForThisFrame==Time.frameCount)
            {
                return;
            }

            // Non-liquid hits: the rest of this branch handles only the character layer, after
            // checking the no-damage flag, the frame stamp and the thrower exit.
            CharacterController otherChar=SceneManager.Self.GetRootGameObject(coll.transform).GetComponent<CharacterController>();

            //we need to check if we're flying, other wise the arrow thrown tends to be adsorbed
            if(otherChar==whoThrows)
            {
                // The thrower can be hit only after the object has left their trigger and the
                // collider is back to full size.
                if(!whoThrowsTriggerExit || boxColliderCurrentSize<1.0f)
                {
                    return;
                }
            }

            // if it'sn actually a character we hit!
            if(coll.gameObject.layer!=GameOptions.characterLayer)
            {
                return;
            }

            // An explosion ends the hit here; the frame is stamped so no other callback handles it
            // again.
            bool explodedAndDestroyed=throwBehaviour.checkExplosion();

            //if it didn't explode, we just got an annoying impact and that's all!
            if(explodedAndDestroyed)
            {
                doneForThisFrame=Time.frameCount;
                return;
            }

            DamageReceiver receiver=SceneManager.Self.GetRootGameObject(coll.transform).GetComponent<DamageReceiver>();
            if(receiver!=null)
            {
                DamageOutcome outcome=damageDealer.dealDamage(receiver, transform.position);
                // A dodged or denied hit returns without stamping the frame, leaving the object in
                // flight.
                if(outcome==DamageOutcome.Dodged||outcome==DamageOutcome.ExternalDeny)
                {
                    return;
                }
            }

            bool forceThrowableCharacterUnstun=true;
            bool shouldProcess=throwBehaviour.processCollision(forceThrowableCharacterUnstun);

            if(!shouldProcess)
            {
                doneForThisFrame=Time.frameCount;
                return;
            }

            // A thrown character takes slam damage itself. Example: wallSlamDmgFactor 0.25 with 40
            // max health deals RoundToInt(10) = 10, and a body stun power of 5 gives
            // FloorToInt(2.5) = 2 stun.
            DamageReceiver receiverCharacter=GetComponent<DamageReceiver>();
            if(receiverCharacter!=null)
            {
                DamageOutcome outcome=DamageDealer.dealGenericDamage((receiverCharacter), Mathf.RoundToInt(connector["Fixed"]["wallSlamDmgFactor"].asFloat * receiverCharacter.characterController.maxHealthPoints), Mathf.FloorToInt(GameOptions.Self.characterBodyStunPower/2.0f), string.Empty, "true", damageDealer.trueDealer, DamageDealerTypes.Slam, DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned);

                if(outcome!=DamageOutcome.Killed && outcome!=DamageOutcome.CriticalKilled)
                {
                    CameraController.Self.shakeCamera(0.5f, ShakeClass.Buzz);
                }
            }

            // this throwable, did not explode,
            // we failed, so let's apply proper wall adsorption
            noDmgFlight=true;

            if(rigidbody.isKinematic)
            {
                rigidbody.isKinematic=false;
            }

            //some extreme accelleration alongside the normal vector of the hit, to simulate a wall impact
            Vector3 hitCenter=receiver!=null ? ((BoxCollider)receiver.characterController.characterPrefab.characterCollider).center : coll.bounds.center;
            Vector2 normal=(Vector2) (transform.position-hitCenter).normalized;
            // Horizontal speed becomes the normal scaled by wallBounceMultipliers, and the y
            // multiplier is added to the current vertical speed. Example: normal (0.6, 0.8),
            // multipliers (4, 2, 4) and vertical speed -1 give (2.4, 1, 3.2).
            rigidbody.velocity=new Vector3(normal.x*GameOptions.Self.wallBounceMultipliers.x, rigidbody.velocity.y+GameOptions.Self.wallBounceMultipliers.y, normal.y*GameOptions.Self.wallBounceMultipliers.z);
            if(characterController!=null)
            {
                // The character faces against its new horizontal motion.
                characterController.setLookDirection(-rigidbody.velocity.x);
            }

            //let's also make a puff for the ground like this is actually a wall impact and we care about the fps h4h4
            lastDustPuffTime=EvilTimer.time(0);
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_wall_dustpuff", transform.position+Vector3.forward*0.05f, Quaternion.Euler(0.0f, -180.0f, (float)UnityEngine.Random.Range(-90, 90)));
            playImpactSound();
        }
    }

    /// <summary>
    /// Maps the connector's "Fixed"/"impactType" string to a sound event; any other value, null
    /// included, plays the generic impact.
    /// </summary>
    public void playImpactSound()
    {
        string eventId=string.Empty;
        switch(connector["Fixed"]["impactType"].asString)
        {
            case "slice":eventId="impattoSlice";
                break;

            case "glass":eventId="impattoGlass";
                break;

            case "metalBlunt":eventId="impattoMetalBlunt";
                break;

            default:eventId="impattoGeneric";
                break;
        }
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", eventId, transform, EvilAudioManager.LoopType.NoLoop);
    }

    /// <summary>
    /// Called by physics and by OnTriggerEnter with a null collision; only flying objects react.
    /// </summary>
    void OnCollisionEnter(Collision coll)
    {

        //avoid issues with deferred calls if not yet initialized
        if(killing || !alreadyInitialized)
        {
            return;
        }

        if(state!=ObjectState.flying)
        {
            return;
        }

        Vector3 collisionPoint;

        if(coll!=null)
        {
            collisionPoint=UtilityMethods.averageCollisionPosition(coll.contacts);
        }
        else
        {
            collisionPoint=transform.position;
        }

        // A flight without damage either lands, when the contact is under 0.1 above the ground, or
        // slides along the wall and bounces, and it never deals damage.
        if(noDmgFlight)
        {
            if(getControllerHeight(collisionPoint)<0.1f)
            {
                // The puff scale is the footprint width plus height. Example: original size (1, 2)
                // at scale (1, 1) gives a uniform scale of 3, spawned 1.5 above the contact height
                // so it sits on the ground.
                Vector3 puffScale=Vector3.one*(boxColliderOriginalSize.x*Mathf.Abs(transform.localScale.x)+boxColliderOriginalSize.y*Mathf.Abs(transform.localScale.y));
                Vector3 pos=new Vector3(transform.position.x, collisionPoint.y, transform.position.z);
                PerspectiveScaleFixer psf=SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_ground_dustpuff", pos+Vector3.up*puffScale.y*0.5f, Quaternion.Euler(0.0f, -180.0f, 0.0f)).GetComponent<PerspectiveScaleFixer>();
                psf.changeOriginalScale(puffScale);

                playImpactSound();
                doneForThisFrame=Time.frameCount;
                switchToIdle();
            }
            else
            {
                // Slide puffs and sounds need at least one second since the last puff and a
                // squared speed above 0.1.
                if(EvilTimer.time(0)-lastDustPuffTime>1.0f)
                {
                    if(GetComponent<Rigidbody>().velocity.sqrMagnitude>0.1f)
                    {
                        lastDustPuffTime=EvilTimer.time(0);
                        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_wall_dustpuff", transform.position+Vector3.forward*0.05f, Quaternion.Euler(0.0f, 0.0f, (float)UnityEngine.Random.Range(-90, 90)));
                        playImpactSound();
                    }
                }

                if(rigidbody.isKinematic)
                {
                    rigidbody.isKinematic=false;
                }

                // Uses the first contact's normal in the x/z plane; without collision data the
                // zero vector falls through to the fallback below.
                Vector2 normal=coll!=null ? new Vector2(coll.contacts[0].normal.x, coll.contacts[0].normal.z) : Vector2.zero;

                //happens with crates and towers sometimes...
                if(normal.sqrMagnitude<0.1f)
                {
                    normal=(Vector2) (transform.position-collisionPoint).normalized;
                }
                rigidbody.velocity=new Vector3(normal.x*GameOptions.Self.wallBounceMultipliers.x, rigidbody.velocity.y+GameOptions.Self.wallBounceMultipliers.y, normal.y*GameOptions.Self.wallBounceMultipliers.z);

                if(characterController!=null)
                {
                    characterController.setLookDirection(-rigidbody.velocity.x);
                }
            }

            return;
        }

       
        // Damaging flights start here, after the frame stamp check so one impact is handled only
        // once.
        if(doneForThisFrame==Time.frameCount)
        {
            return;
        }

        bool explodedAndDestroyed=throwBehaviour.checkExplosion();

        //if it didn't explode, we just got an annoying impact and that's all!
        if(explodedAndDestroyed)
        {
            doneForThisFrame=Time.frameCount;
            return;
        }

        // A null collision or a contact near the ground counts as a landing; the else branch
        // therefore always has contact data for contacts[0].
        if(coll==null || getControllerHeight(collisionPoint)<0.1f)
        {
            Vector3 puffScale=Vector3.one*(boxColliderOriginalSize.x*Mathf.Abs(transform.localScale.x)+boxColliderOriginalSize.y*Mathf.Abs(transform.localScale.y));
            Vector3 pos=new Vector3(transform.position.x, collisionPoint.y, transform.position.z);
            PerspectiveScaleFixer psf=SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_ground_dustpuff", pos+Vector3.up*puffScale.y*0.5f, Quaternion.Euler(0.0f, -180.0f, 0.0f)).GetComponent<PerspectiveScaleFixer>();
            psf.changeOriginalScale(puffScale);

            playImpactSound();
            doneForThisFrame=Time.frameCount;
            switchToIdle();
            return;
        }
        else
        {
            // Unlike the trigger path, a wall collision does not force the thrown character out of
            // stun.
            bool forceThrowableCharacterUnstun=false;
            bool shouldProcess=throwBehaviour.processCollision(forceThrowableCharacterUnstun);

            if(!shouldProcess)
            {
                doneForThisFrame=Time.frameCount;
                return;
            }

            DamageReceiver receiverCharacter=GetComponent<DamageReceiver>();
            if(receiverCharacter!=null)
            {
                DamageOutcome outcome=DamageDealer.dealGenericDamage((receiverCharacter), Mathf.RoundToInt(connector["Fixed"]["wallSlamDmgFactor"].asFloat * receiverCharacter.characterController.maxHealthPoints), Mathf.FloorToInt(GameOptions.Self.characterBodyStunPower/2.0f), string.Empty, "true", damageDealer.trueDealer, DamageDealerTypes.Slam, DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned);
                if(outcome!=DamageOutcome.Killed && outcome!=DamageOutcome.CriticalKilled)
                {
                    CameraController.Self.shakeCamera(0.5f, ShakeClass.Buzz);
                }
            }

            //if it didn't explode, then it's a wall, and we need an impact

            // this throwable, did not explode,
            // we failed, so let's apply proper wall adsorption
            noDmgFlight=true;

            if(rigidbody.isKinematic)
            {
                rigidbody.isKinematic=false;
            }

            //some extreme accelleration alongside the normal vector of the hit, to simulate a wall impact
            Vector2 normal=new Vector2(coll.contacts[0].normal.x, coll.contacts[0].normal.z);

            //happens with crates and towers sometimes...
            if(normal.sqrMagnitude<0.1f)
            {
                normal=(Vector2) (transform.position-collisionPoint).normalized;
            }
            rigidbody.velocity=new Vector3(normal.x*GameOptions.Self.wallBounceMultipliers.x, rigidbody.velocity.y+GameOptions.Self.wallBounceMultipliers.y, normal.y*GameOptions.Self.wallBounceMultipliers.z);
            if(characterController!=null)
            {
                characterController.setLookDirection(-rigidbody.velocity.x);
            }
        } 

        //let's also make a puff for the ground like this is actually a wall impact and we care about the fps h4h4
        lastDustPuffTime=EvilTimer.time(0);
        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_wall_dustpuff", transform.position+Vector3.forward*0.05f, Quaternion.Euler(0.0f, -180.0f, (float)UnityEngine.Random.Range(-90, 90)));

        playImpactSound();
    }

    /// <summary>
    /// Runs every tick: it refreshes visibility, keeps characters in dialog out of targeting, and
    /// checks the map bounds.
    /// </summary>
    protected override void _alwaysUpdate()
    {
        if(characterController != null && characterController.connector["Action"]["DialogAllowed"].asBool)
        {
            TargetingBehaviour.playingCharacters.Remove(characterController);
        }

        if(TileMap3dManager.Self==null)return;

        // Visibility is the tile map's verdict at the object's x/z; dead characters are treated as
        // invisible below.
        visible=TileMap3dManager.Self.checkVisibility(transform.position.x, transform.position.z);

        if(visible && characterController != null && characterController.isDead())
        {
            visible = false;
        }

        if(!doNotRegisterInTargetingLists)
        {
            // Plain objects qualify at once; character prefabs only after _Update has found their
            // CharacterController.
            if(characterPrefab==null || characterController != null)
            {
                // Lists change only on visibility transitions, which keeps each entry added once
                // and removed once.
                if(wasVisible!=visible)
                {
                    if(visible)
                    {
                        if(currentLiquidContactEffect!=null)
                        {
                            currentLiquidContactEffect.SetActive(true);
                        }

                        if(characterController!=null)
                        {
                            // Characters in dialog are never added, matching their removal at the
                            // top of this method.
                            if(!characterController.connector["Action"]["DialogAllowed"].asBool)
                            {
                                TargetingBehaviour.playingCharacters.Add(characterController);
                            }
                        }
                        else if (throwBehaviour!=null)
                        {
                            TargetingBehaviour.playingThrowables.Add(this);
                        }
                    }
                    else
                    {
                        if(currentLiquidContactEffect!=null)
                        {
                            currentLiquidContactEffect.SetActive(false);
                        }

                        if(characterController!=null)
                        {
                            TargetingBehaviour.playingCharacters.Remove(characterController);
                        }
                        else if (throwBehaviour!=null)
                        {
                            TargetingBehaviour.playingThrowables.Remove(this);
                        }
                    }
                }
                wasVisible=visible;
            }
        }

        checkObjectMapBounds();
    }

    /// <summary>
    /// A flight that leaves the visible map is stopped, and noDmgFlight is set after switchToIdle
    /// because switchToIdle clears it.
    /// </summary>
    private void checkObjectMapBounds()
    {
        if(state==ObjectState.flying && !visible)
        {
            switchToIdle();
            noDmgFlight=true;
        }

        else if (state==ObjectState.idle || state==ObjectState.drowning)
        {
            //for manually created g.u. out of liquid that keep them alive. Need to remove characterController or they won't be avoided in autodetection
            if(characterController==null && !GamePlayManager.loading)
            {
                if(visible && rigidbody.isKinematic)
                {
                    rigidbody.isKinematic=false;
                }
                else if(!visible && !rigidbody.isKinematic)
                {
                    rigidbody.isKinematic=true;
                }
            }
        }
    }

    public bool visible=false;
    public bool wasVisible=false;

    /// <summary>
    /// Seconds a flight can last before _Update forces it to idle.
    /// </summary>
    float flightTimeLimit=5.0f;
    private float currentFlightTime=0.0f;

    /// <summary>
    /// Grows a shrunken collider back to full size. Example: resize speed 2 at a 0.02 s step adds
    /// 0.04 each step, so 0.5 reaches 1 in 13 steps, with the last overshoot clamped to 1 on the
    /// next step.
    /// </summary>
    protected override void _FixedUpdate()
    {
        if(boxCollider!=null)
        {
            if(boxColliderCurrentSize<1.0f)
            {
                boxColliderCurrentSize+=EvilTimer.fixedDeltaTime(0)*boxColliderResizeSpeed;
            }
            else
            {
                boxColliderCurrentSize=1.0f;
            }
        }
    }

    /// <summary>
    /// True while the drowning countdown runs; it also blocks the trigger and collision callbacks.
    /// </summary>
    bool killing=false;
    protected override void _Update()
    {
        // Start height above the object for the shadow's ground raycast.
        float raycastStartOffset=2.0f;

        //this will never update while the game is running! instead it will activate elements that use designTimeUpdate only!
        if(EditorGui.Self!=null && !EditorGui.Self.playMode())
        {
            return;
        }

        if(!_init)
        {
            _init=true;
            characterController=GetComponent<CharacterController>();
        }

        // Invisible objects skip every timed state below, including flight timing and drowning.
        if(!visible)return;

        // The hit only decides whether the shadow moves: it is placed 1 unit above the object and
        // turned flat with a 90 degree x rotation.
        if(shadow!=null &&  Physics.Raycast(transform.position+Vector3.up*raycastStartOffset, Vector3.down, out RaycastHit hit, 100.0f, 1<<GameOptions.mapLayer))
        {
            shadow.transform.position=transform.position+Vector3.up*1.0f;
            shadow.transform.rotation=Quaternion.Euler(90.0f, 0.0f, 0.0f);
        }

        switch(state)
        {
            case ObjectState.picked:
                // Being picked cancels a drowning countdown and restores its sentinel.
                if(killing)
                {
                    killing=false;
                    killingStartTime=100.0f;
                }
                if(characterController!=null)
                {
                    characterController.setLookDirection(-((myPicker as PlayerController).lastAimedDir.x));
                    characterController.flying=true;
                }
                break;

            case ObjectState.flying:
                myPicker=null;

                if(characterController!=null)
                {
                    characterController.flying=true;
                }

                // The first flying frame loads the 5 second limit; later frames count it down.
                // switchToIdle sets it to -1 so the next flight starts fresh.
                if(currentFlightTime<=0.0f)
                {
                    currentFlightTime=flightTimeLimit;
                }
                else
                {
                    currentFlightTime-=EvilTimer.deltaTime(0);

                    if(currentFlightTime<=0.0f)
                    {
                        switchToIdle();
                    }
                }

                break;

            case ObjectState.dropping:
                myPicker=null;

                // Progress is taken before elapsedTime advances. Example: dropTime 0.5 and 0.1 s
                // frames give progress 0, 0.2, 0.4, 0.6, 0.8 and then 1.0, the frame that spawns
                // the puff and goes idle.
                elapsedTime=Mathf.Clamp(elapsedTime, 0.0f, dropTime);
                float progress=(elapsedTime/dropTime);

                if(progress>0.99f)
                {
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_wall_dustpuff", transform.position+Vector3.forward*0.05f, Quaternion.Euler(0.0f, -180.0f, (float)UnityEngine.Random.Range(-90, 90)));
                }

                // The character keeps its flying flag through the first 96 percent of the fall.
                if(progress<=0.96 && characterController!=null)
                {
                    characterController.flying=true;
                }

                elapsedTime+=EvilTimer.timers[0].deltaTime;

                if(progress>=1.0f)
                {
                    switchToIdle();
                }

                break;

            case ObjectState.idle:
                myPicker=null;

                //only for objects, not droneworms! for this, we need rigidbodies not frozen: and all of them disable this after a while nicely declared and commented in each FSM. You can never be too carefulA

                if(characterController==null)
                {
                    // Only plain objects start drowning from idle, and only when the top tile is
                    // liquid and deeper than 0.4.
                    TileMap3dManager.Tile tile=TileMap3dManager.Self.getTopTile(transform.position.x, transform.position.z);
                    Vector3 newDrowningPos;
                    float liquidDepth=getLiquidDepth(out newDrowningPos);
                    if(tile!=null && tile.type.ToLower()=="liquid" && liquidDepth>0.4f)
                    {
                        RPGUnit materialRpg=TilesMaterialManager.getMaterialRpgUnit(tile.material);
                        string element=materialRpg.computedStats["Material"]["element"].asString;
                        state=ObjectState.drowning;
                        drowningElement=element;
                        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/"+element+"Splash", transform.position+smokePuffOffset);
                        EvilAudioManager.Self.PlaySFX3D("3DSOUND", element+"Splash", transform, EvilAudioManager.LoopType.NoLoop);
                    }
                }

                break;

            case ObjectState.drowning:
                myPicker=null;

                // The out position is where the contact effect is placed, nudged 0.1 along z.
                Vector3 drowningPos;
                getLiquidDepth(out drowningPos);
                if(currentLiquidContactEffect==null)
                {
                    currentLiquidContactEffect=SceneManager.Self.AddGamePrefab("StaticObjects/Effects/"+drowningElement+"Contact", drowningPos+new Vector3(0.0f, 0.0f, 0.1f)).gameObject;
                }
                else
                {
                    currentLiquidContactEffect.transform.position=drowningPos+new Vector3(0.0f, 0.0f, 0.1f);
                }

                // When the countdown has passed zero, the unit splashes, resets the countdown,
                // recycles the contact effect and removes itself; nothing else runs this frame.
                if(killingStartTime<0.0f)
                {
                    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/"+drowningElement+"Splash", transform.position+smokePuffOffset);
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", drowningElement+"Splash", transform, EvilAudioManager.LoopType.NoLoop);

                    killingStartTime=100.0f;
                    killing=false;

                    if(currentLiquidContactEffect!=null)
                    {
                        currentLiquidContactEffect.GetComponentInChildren<EffectRecycler>().recycleMe();
                        currentLiquidContactEffect=null;
                    }

                    SceneManager.Self.RemoveGameUnit(connector.gameUnit, false);
                    return;
                }

                // The first drowning frame arms the countdown with itemsDrowningTime; later frames
                // subtract frame time.
                if(!killing)
                {
                    killing=true;
                    killingStartTime=GameOptions.Self.itemsDrowningTime;
                }
                else
                {
                    killingStartTime-=EvilTimer.deltaTime(0);
                }

                // Sinking damps velocity each frame. Example: 10 becomes 5.5, then 3.025.
                rigidbody.velocity*=0.55f;
                break;
        }
    }

    private GameObject _currentLiquidContactEffect;

    /// <summary>
    /// With a character present, the effect slot is the character's own, so object and character
    /// code share one effect.
    /// </summary>
    public GameObject currentLiquidContactEffect
    {
        get
        {
            if(characterController!=null)
            {
                return characterController.currentLiquidContactEffect;
            }
            else
            {
                return _currentLiquidContactEffect;
            }
        }
        set
        {
            if(characterController!=null)
            {
                characterController.currentLiquidContactEffect=value;
            }
            else
            {
                _currentLiquidContactEffect=value;
            }
        }
    }

    /// <summary>
    /// Common exit of flight, drop and death: it resets the flight timer and any running throw, and
    /// goes idle unless locked.
    /// </summary>
    public void switchToIdle()
    {
        currentFlightTime=-1.0f;

        if(throwBehaviour!=null && throwBehaviour.beingThrown)
        {
            throwBehaviour.reset();
        }

        if(lockSlot==null)
        {
            state=ObjectState.idle;
        }
        noDmgFlight=false;
        whoThrows=null;
        if(characterController!=null)
        {
            characterController.unstun(false);
            characterController.animatorSetBool("carried", false);
            characterController.animatorSetBool("flying", false);
            characterController.flying=false;
        }
        else
        {
            if(perspectiveScaleFixer!=null)
            {
                perspectiveScaleFixer.startBouncing();
            }
            gameObject.layer=GameOptions.pickableLayer;
        }
    }

    /// <summary>
    /// Unregisters the Rigidbody, reports the destruction to the spawner, and tells listeners the
    /// object has left its zone.
    /// </summary>
    public override void _OnDestroy()
    {
        GamePlayManager.unregisterRigidbody(GetComponent<Rigidbody>());
        if(mySpawner!=null)
        {
            mySpawner.objectDestroyed();
        }

        if(onRemovedFromZone!=null)
        {
            onRemovedFromZone();
        }
    }

    /// <summary>
    /// Raised whenever the object is picked, disabled, deactivated or destroyed, so a zone holding
    /// it can let go.
    /// </summary>
    public event OnEvent onRemovedFromZone;

    void OnDisable()
    {
        //called by designed time editor if GU is deleted from scene while not in play mode

        if(currentLiquidContactEffect!=null)
        {
            currentLiquidContactEffect.GetComponentInChildren<EffectRecycler>().recycleMe();
            currentLiquidContactEffect=null;
        }

        if(onRemovedFromZone!=null)
        {
            onRemovedFromZone();
        }
    }

    /// <summary>
    /// Pool deactivation notifies both events and removes the object from targeting lists only if
    /// it was registered, then clears wasVisible so reactivation registers it again.
    /// </summary>
    void onObjectDeactivated(PooledObjectControllerBehaviour myself)
    {
        if(onRemovedFromZone!=null)
        {
            onRemovedFromZone();
        }

        if(onObjectDeactivatedEvent!=null)
        {
            onObjectDeactivatedEvent();
        }

        if(!doNotRegisterInTargetingLists)
        {
            if(wasVisible)
            {
                if(characterController!=null)
                {
                    TargetingBehaviour.playingCharacters.Remove(characterController);
                }
                else if (throwBehaviour!=null)
                {
                    TargetingBehaviour.playingThrowables.Remove(this);
                }
            }
        }
        wasVisible=false;
    }

    public event OnEvent onObjectDeactivatedEvent;

    /// <summary>
    /// Freezes physics while the object is selected in the editor.
    /// </summary>
    void OnEditorSelection()
    {
        GetComponent<Rigidbody>().isKinematic=true;
    }

    void OnEditorDeselection()
    {   
    }

    [HideInInspector]
    public Vector3 pickCenter
    {
        get
        {
            return pickPoint.localPosition;
        }
    }
}
