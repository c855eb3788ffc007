/*
 * Manages a collectible currency pickup that is reused through an object pool. Each activation
 * resets its lifetime, grace period and tint. While it is alive, Update counts down both timers,
 * flashes the sprite near the end of its life, and switches the rigidbody between simulated and
 * kinematic depending on whether the pickup lies inside the tile map's clip area. A player
 * touching it after the grace period credits money or shop points. Update then removes the unit on
 * the next frame, and removes it the same way when its lifetime runs out.
 */
using UnityEngine;

public class MoneyBehaviour : MonoBehaviour
{

    private bool collected = false;

    public CurrencyType currencyType;
    public int currencyValue;

    public float lateralPower;
    public float vericalPower;
    public float randomVerticalFactor;
    /// <summary>
    /// Seconds left before players can collect the pickup; OnTriggerEnter ignores touches while
    /// this is positive.
    /// </summary>
    private float gracePeriod;

    private Animator _anim;

    /// <summary>
    /// Seconds left before the pickup expires; Update removes the unit once this reaches zero or
    /// below.
    /// </summary>
    private float lifetime;

    private Rigidbody rigidbody;

    private GameObject mySprite;
    private Material myMaterial;

    /// <summary>
    /// Timer-0 time of the last impact sound, used to space impact sounds at least audioMinTimeGap
    /// apart.
    /// </summary>
    private float lastCollisionSoundTime;

    public AnimationCurve flashingAnim;

	void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
		mySprite = transform.FindChild("Sprite").gameObject;
        myMaterial = mySprite.GetComponent<Renderer>().material;
	}

    void Start()
    {
        PooledObjectControllerBehaviour poc = GetComponent<PooledObjectControllerBehaviour>();
        poc.onActivation += onObjectActivated;
    }

    /// <summary>
    /// Runs on every pool activation, so a reused instance starts uncollected, with a full lifetime
    /// and the default half-alpha tint a previous flash may have changed.
    /// </summary>
    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        lifetime = GameOptions.Self.moneyDisappearTime;

        collected = false;

        gracePeriod = 0.4f;
        myMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
    }

    /// <summary>
    /// -10000 marks the offset as not yet computed; any other value is the cached result.
    /// </summary>
    private float _verticalSpawnHook = -10000.0f;
    public float verticalSpawnHook
    {
        get
        {
            if (_verticalSpawnHook != -10000.0f) return _verticalSpawnHook;
            else
            {
                CapsuleCollider capl = GetComponent<CapsuleCollider>();
                if (capl != null)
                {
                    // Bottom of the capsule relative to the object; for example center.y 0.5 and
                    // height 1 give 0.5 - 0.5 = 0.
                    _verticalSpawnHook = (capl.center.y - (capl.height * 0.5f));
                    return _verticalSpawnHook;    
                }

                SphereCollider sphcl = GetComponent<SphereCollider>();
                if (sphcl != null)
                {
                    _verticalSpawnHook = (sphcl.center.y - (sphcl.radius));
                    return _verticalSpawnHook;
                }

                // With neither collider present, 0 is returned and nothing is cached, so later
                // reads search for the colliders again.
                return 0;
            }

        }
    }

    private Animator anim
    {
        get
        {
            if (!_anim) _anim = GetComponent<Animator>();
            return _anim;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        string lname = LayerMask.LayerToName(col.collider.gameObject.layer);
        if (lname == "Map" || lname == "mapDecoration")
        {
            // Throttles impact sounds so repeated bounces within audioMinTimeGap play only one
            // sound.
            if (EvilTimer.timers[0].time >
                lastCollisionSoundTime + GameOptions.Self.audioMinTimeGap)
            {
                lastCollisionSoundTime = EvilTimer.timers[0].time;
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric", transform, EvilAudioManager.LoopType.NoLoop);
            }
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        // The collected flag blocks a second credit from further trigger contacts before Update
        // removes the unit.
        if (collected) return;
        if (gracePeriod > 0) return;
        // The root object of whatever entered the trigger is checked, so a collider on a child of
        // the player still counts.
        GameObject parent = SceneManager.Self.GetRootGameObject(coll.transform).gameObject;
        PlayerController player = parent.GetComponent<PlayerController>();
        if (player != null)
        {
            collected = true;
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/currencyGrab", transform.position + new Vector3(0f, 0.1f, 0.1f),
               Quaternion.Euler(0f, -180f, Random.Range(0, 360)), null);

            // Money adds to the global salami total; ShopPoints adds to both the level's earned
            // biscuits and the global dog coins.
            switch (currencyType)
            {
                case CurrencyType.Money:
                    PlayerController.globalSalami += currencyValue;
                    player.pickedSalami();
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "salamePickup", transform, EvilAudioManager.LoopType.NoLoop);


                    string salamitext = "+" + currencyValue;
                    FlyingNumbersGui.scheduleInfo(player, salamitext, GameOptions.Self.coinsPickedTextColor);

                    break;
                case CurrencyType.ShopPoints:
                    GamePlayManager.Self.levelEarnedBiscuits += currencyValue;
                    PlayerController.globalDogCoins += currencyValue;
                    player.pickedDogCoins();
                    EvilAudioManager.Self.PlaySFX3D("3DSOUND", "biscuitPickup", transform, EvilAudioManager.LoopType.NoLoop);
                    string dogCoinsText = "+" + currencyValue;
                    FlyingNumbersGui.scheduleInfo(player, dogCoinsText, GameOptions.Self.cookiesPickedTextColor);
                    break;
            }

        }
    }
    void Update()
    {
        // Collection and expiry both end in removal here, so OnTriggerEnter only sets the flag.
        // Only expiry spawns the grab effect, because pickup already spawned one.
        if (collected || lifetime <= 0)
        {
            if (lifetime <= 0)
            {
                SceneManager.Self.AddGamePrefab("StaticObjects/Effects/currencyGrab", transform.position + new Vector3(0f, 0.1f, 0.1f),
                  Quaternion.Euler(0f, -180f, Random.Range(0, 360)), null);    
            }
            
            SceneManager.Self.RemoveGameUnit(
                GetComponent<GameUnitConnector>().gameUnit, false);
        }
        else
        {


            // Once the remaining lifetime falls within the flash window, the sprite alpha pulses
            // between 0.5 and 0.15 to warn that the pickup is about to vanish.
            if (lifetime <= GameOptions.Self.moneyDisappearFlashTime)
            {
                UtilityMethods.flashToColor(mySprite, new Color(0.5f, 0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f, 0.15f),
                   GameOptions.Self.moneyDisappearFlashPeriod, "moneyFlash", false, string.Empty);
            }

            // Without a tile map manager, neither timer advances, so the pickup neither becomes
            // collectable nor expires.
            if (TileMap3dManager.Self == null) return;
            
            if (gracePeriod > 0)
            {
                gracePeriod -= EvilTimer.deltaTime(0);
            }

            lifetime -= EvilTimer.deltaTime(0);
            Vector3 pos = transform.position;

            // The clip area is tested on the ground plane (x, z). Inside it the pickup is
            // physically simulated; outside it the rigidbody is frozen as kinematic.
            bool clipInThisPosition = TileMap3dManager.Self.quadtree.getClipArea().Contains(new Vector2(pos.x,pos.z));
            if (clipInThisPosition && rigidbody.isKinematic)
            {
                rigidbody.isKinematic = false;
            }
            if (!clipInThisPosition && !rigidbody.isKinematic)
            {
                rigidbody.isKinematic = true;
            }
        }
    }

}
