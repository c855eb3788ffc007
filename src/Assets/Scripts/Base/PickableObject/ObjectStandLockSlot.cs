/*
 * Spawns an item at a spawn point, holds it locked to this stand, and hands it to a character who
 * unlocks it, charging money on paid stands. Update calls init every frame; init only acts while
 * connector is null, spawning the first item, and onObjectActivated clears connector on pool
 * deactivation so the next activation spawns again. spawnObject picks a tag and spawns it, then
 * lockObject holds the result; requestUnlock releases it, and in the refill modes Update counts
 * down and spawns replacements until maxObjects picked items are tracked. The events report picks,
 * refills, and transitions between empty and restocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectStandLockSlot : MonoBehaviour
{
    public delegate void ObjectStandEvent();

    public enum StandType
    {
        Free,
        Paid
    }
    public enum RefillType
    {
        SpawnOneItem,
        SpawnMaxNumberOfItems,
        SpawnMaxNumberAndRefill
    }
    
    [SerializeField]
    public StandType standType;
    [SerializeField]
    public RefillType refillType;
    [SerializeField]
    public string specificTieredLoot;
    [SerializeField]
    public float spawnCooldown;
    [SerializeField]
    public int maxObjects;
    [SerializeField]
    public string priceString;
    /// <summary>
    /// Only created by Awake when refillType is not SpawnOneItem, so every use is guarded by that
    /// same check and refillType must not change after Awake.
    /// </summary>
    private List<ObjectController> controlledObjects; //used to control objects in case the slot has a max spawn number
    public Transform itemSpawnPoint;

    protected string loot;
    protected int tier;
    /// <summary>
    /// Null means the stand still needs init, which fetches it and spawns the first item.
    /// </summary>
    private GameUnitConnector connector;
    protected ObjectController lockedObject;

    private float countDown;
    /// <summary>
    /// Makes outOfStock or maxLimitReached fire once per empty period; restocked fires only when
    /// leaving that state.
    /// </summary>
    private bool shownEmpty;

    public event ObjectStandEvent itemPicked;
    public event ObjectStandEvent itemRefilled;
    public event ObjectStandEvent outOfStock;
    public event ObjectStandEvent maxLimitReached;
    public event ObjectStandEvent restocked;

    public void onObjectActivated()
    {
        // Clearing connector makes the next Update run init again, spawning a fresh item when the
        // pooled stand is reused.
        base.GetComponent<PooledObjectControllerBehaviour>().onDeactivation += (mySelf) =>
        {
            connector = null;
        };
    }

    /// <summary>
    /// Drops a picked item from the count so the stand can refill, then unsubscribes so the pooled
    /// object does not call back here after reuse.
    /// </summary>
    public void onObjectControllerDeactivated(PooledObjectControllerBehaviour mySelf)
    {
        ObjectController oc = mySelf.GetComponent<ObjectController>();
        if (refillType != RefillType.SpawnOneItem)
        {
            controlledObjects.Remove(oc);
        }
        mySelf.onDeactivation -= onObjectControllerDeactivated;
    }

    void Awake()
    {
        //if no spawn point selected, use the stand's own transform
        if (itemSpawnPoint == null)
        {
            itemSpawnPoint = transform;
        }

        if (refillType != RefillType.SpawnOneItem)
        {
            controlledObjects = new List<ObjectController>();
        }
    }

    void Update()
    {
        // Does nothing once connector is set, so only the first frame after activation spawns.
        init();

        if (refillType == RefillType.SpawnOneItem)
        {
            // This mode never respawns; once the single item is taken, outOfStock fires one time.
            if (lockedObject == null && !shownEmpty)
            {
                if(outOfStock != null) outOfStock();
                shownEmpty = true;
            }
        }
        else
        {
            if (lockedObject == null)
            {
                if (controlledObjects.Count < maxObjects)
                {
                    if (shownEmpty && restocked != null) restocked();
                    shownEmpty = false;

                    // The check runs before the decrement, so with spawnCooldown 2 the replacement
                    // appears on the first frame countDown is seen below zero, a frame after it
                    // crosses zero.
                    if (countDown < 0.0f)
                    {
                        spawnObject();
                        if (itemRefilled != null) itemRefilled();
                        countDown = spawnCooldown;                        
                    }

                    countDown -= EvilTimer.deltaTime();
                }
                else if (!shownEmpty)
                {
                    // SpawnMaxNumberOfItems never removes picked items from the list, so reaching
                    // the limit is final and reported as out of stock; the refill mode only
                    // reports the limit.
                    if (refillType == RefillType.SpawnMaxNumberOfItems && outOfStock != null) outOfStock();
                    if (refillType == RefillType.SpawnMaxNumberAndRefill && maxLimitReached != null) maxLimitReached();
                    shownEmpty = true;
                    return;
                }
            }
        }
    }

    public void init()
    {
        
        if (connector != null) return;
        connector = GetComponent<GameUnitConnector>();

        spawnObject();
    }

    public void spawnObject()
    {
        string newSpawnTag = null;
        tier=BelsalorGameplay.Self.activeLevel.levelConfiguration.levelTier;

        if (specificTieredLoot.IsNullOrEmpty())
        {
            // Without a fixed loot name, rolls the stand's own drop preset for the level tier and
            // tagset, and spawns nothing if the roll returns no tag.
            loot = connector.gameUnit.rpgUnit.objectStats["Fixed"]["bulletDropLootPreset"].asString;

            List<string> res = DropPreset.rollPreset(loot, tier, BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset);
            
            if (res == null || res.Count < 1)
            {
                return;
            }

            newSpawnTag = res[0];
        }
        else
        {
            // The tier number is appended to the base name, so tier 3 turns "potion" into
            // "potion3".
            newSpawnTag = specificTieredLoot + tier.ToString();
        }

        // The tag is passed by ref and may be rewritten here before it is used to spawn.
        SceneManager.PostSpawnGameUnitSetup setupDelegate=LootSystem.magicEquipmentSetupExtraction(ref newSpawnTag);
        GameUnit spawnedGameUnit = SceneManager.Self.AddGameUnit(newSpawnTag, itemSpawnPoint.position, Quaternion.identity, setupDelegate);
        if (spawnedGameUnit == null)
        {
            Debug.LogError("Cant create gameUnit: " + newSpawnTag);
            return;
        }
        lockObject(spawnedGameUnit.connector.GetComponent<ObjectController>());
    }

    public ObjectController getObject()
    {
        return lockedObject;
    }

    public bool isFreeItem
    {
        get
        {
            // refillType is tested before controlledObjects, so the null list of SpawnOneItem mode
            // is never read; the free item only applies before anything is picked.
            return Belief_FreeFirstDispenserItemScript.hasFreeItem && 
            refillType == RefillType.SpawnMaxNumberOfItems && 
            controlledObjects.Count == 0;
        }
    }

    public bool canUnlock(CharacterController sender)
    {
        if (standType==StandType.Paid)
        {
            if (isFreeItem)
            {
                return true;
            }
            // Free stands always succeed; paid ones need a free item or enough money for the
            // current price.
            return sender.money >= requestPrice(sender.connector);
        }
        return true;
    }

    public bool requestUnlock(CharacterController sender)
    {
        if (canUnlock(sender))
        {
            if (standType == StandType.Paid)
            {
                if (isFreeItem)
                {
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "freeItem", transform, EvilAudioManager.LoopType.NoLoop);
                }
                else
                {
                    sender.money -= requestPrice(sender.connector);
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "cashSound", transform, EvilAudioManager.LoopType.NoLoop);
                }

                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Item_Purchase", lockedObject.transform.position, Quaternion.identity);
            }
            
            // Picked items are counted against maxObjects before the lock is released.
            if (refillType != RefillType.SpawnOneItem)
            {
                controlledObjects.Add(lockedObject);
            }
            lockedObject.resetLockState();
            lockedObject = null;
            if (itemPicked != null) itemPicked();
            return true;
        }

        // Reached only on a paid stand without enough money.
        FlyingNumbersGui.createOnomatopoeia(sender.characterPrefab.flyingNumbers.position, CatalogManager.Self["NOT_ENOUGH_MONEY"], GameOptions.Self.dodgeAuxColor);
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "cantBuyItem", transform, EvilAudioManager.LoopType.NoLoop);
        return false;
    }

    public void lockObject(ObjectController obj)
    {
        if (obj == null) return;
        
        if (refillType != RefillType.SpawnOneItem)
        {
            if (refillType == RefillType.SpawnMaxNumberAndRefill)
            {
                PooledObjectControllerBehaviour p = obj.GetComponent<PooledObjectControllerBehaviour>();
                p.onDeactivation += onObjectControllerDeactivated;
            }
            // Starts the cooldown for the next refill from the moment an item is locked.
            countDown = spawnCooldown;
        }
        lockedObject = obj;
        obj.setLockState(this);
    }

    public string requestPriceString(GameUnitConnector requestingGuc)
    {
        if (lockedObject!=null && lockedObject.connector != null)
        {
            if (isFreeItem)
            {
                return "[salame] " + CatalogManager.Self["FREEITEM"];
            }
            return "[salame] " + NumberPrefixCorrector.fixValue(requestPrice(requestingGuc),2);
        }
        return "[salame] -";
    }

    public int requestPrice(GameUnitConnector requestingGuc)
    {
        if (lockedObject != null && lockedObject.connector!=null)
        {
            // The buyer's modifier scales the item's shop price, so 0.8 × 125 rounds to 100.
            return Mathf.RoundToInt(requestingGuc["StatsTier0"]["buyingPriceModifier"].asFloat* lockedObject.connector["Fixed"]["shopPrice"].asInt);
        }
        return 0;
    }
}
