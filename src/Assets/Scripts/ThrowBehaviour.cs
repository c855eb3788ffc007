/*
 * Drives an item or character while it is thrown and while it lies on the ground. startObjectThrow
 * picks a trajectory, applies velocity and moves the object to the bullets layer; FixedUpdate adds
 * boomerang forces or ground drag; processCollision decides per hit whether the flight stops,
 * continues or ends in removal. Items take their stats from the connector's Fixed data, while a
 * present CharacterController switches most of them to fixed character values. Removal and
 * explosion are flagged during collision handling and carried out in LateUpdate. reset returns the
 * object to rest, raising and then clearing the end-of-throw event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ThrowBehaviour : MonoBehaviour
{
    public delegate void AppliedBeliefsThrowScripts();
    /// <summary>
    /// Raised by reset and then cleared, so handlers added during a throw run once, at the end of
    /// that throw.
    /// </summary>
    public event AppliedBeliefsThrowScripts appliedBeliefsThrowScriptsEnd;

    public delegate void CollidedInFlight(CharacterController thrower);
    /// <summary>
    /// Raised from processCollision with the thrower: Killed for kill-on-hit objects, Stops when
    /// the flight ends, Continues when the object keeps flying.
    /// </summary>
    public event CollidedInFlight collidedAndKilled;
    public event CollidedInFlight collidedAndContinues;
    public event CollidedInFlight collidedAndStops;

    [HideInInspector]
    public string specialHitPrefab;

    [HideInInspector]
    public string specialHitSound;

    /// <summary>
    /// Holds the drag type parsed from the connector on first read; later reads reuse it.
    /// </summary>
    private ThrowDragTypes? _myDragType;

    private bool flying = false;                                  //has it been thrown?
    private Vector3? thrownDirection = null;                      //if thrown, the direction it's going
    private float boomerangAcceleration = 0;                      //if thrown and boomerang, the acceleration it's affected by

    private GameUnitConnector _connector;                         //the GameUnitConnector connected to this object
    private CharacterPrefab characterPrefab;                      //the CharacterPrefab connected to this object
    [HideInInspector]
    public CharacterController characterController;               //the CharacterBomponent connected to this object
    [HideInInspector]
    public ObjectController objectController;                     //the ObjectController connected to this object
    private Rigidbody rigidbody;                                  //the Rigidbody connected to this object
    private DamageDealer damageDealer;                            //the DamageDealer connected to this object

    public bool isExplosive                                       //throwables can be explosive
    {
        get
        {
            return myAoE != ExplosionBehaviour.AreaOfEffect.None;
        }
    }

    private bool killOnHit                                        //characters can only be thrown to kill
    {
        get
        {
            if (characterController != null)
            {
                return false;
            }

            // Items read killOnHit from Fixed data, and any non-zero value counts as true.
            return connector["Fixed"]["killOnHit"].asFloat != 0 ? true : false;
        }
    }

    private ThrowTypes myThrowType                                //the type of trajectory this object has when being thrown
    {
        get
        {
            if (characterController != null)
            {
                return ThrowTypes.Frontal;
            }

            // Parsed on every read; Enum.Parse throws if the data string names no ThrowTypes
            // member.
            return (ThrowTypes)Enum.Parse(typeof(ThrowTypes), connector["Fixed"]["throwType"].asString);
        }
    }

    private ThrowDragTypes myDragType                             //the type of drag when dropping or throwing this object
    {
        get
        {
            if (characterController != null)
            {
                return ThrowDragTypes.Heavy;
            }

            if (!_myDragType.HasValue)
            {
                _myDragType = (ThrowDragTypes)Enum.Parse(typeof(ThrowDragTypes), connector["Fixed"]["dragType"].asString);
            }

            return _myDragType.Value;

        }
    }

    private float throwerImpactPower                              //the impact multiplier of whoever is throwing this object
    {
        get
        {
            // Without a trueDealer the multiplier is 0, so thrownImpactPower rounds to 0.
            if (damageDealer.trueDealer == null)
            {
                return 0;
            }
            return damageDealer.trueDealer.throwImpactMultiplier;
        }
    }

    public int impactPower                                        //the impact power of this object
    {
        get
        {
            if (characterController != null)
            {
                return connector["StatsTier0"]["bodyDamage"].asInt;
            }

            return connector["Fixed"]["impactPower"].asInt;
        }
    }

    public int thrownImpactPower                                  //the impact power of this object if thrown
    {
        get
        {
            // E.g. impactPower 7 with multiplier 1.3 gives RoundToInt(9.1) = 9.
            return Mathf.RoundToInt((float)impactPower * throwerImpactPower);
        }
    }

    public int stunPower                                          //the stun power of this object
    {
        get
        {
            // Characters use a global body stun value, and impactPower uses their bodyDamage from
            // StatsTier0 in place of Fixed data.
            if (characterController != null)
            {
                return GameOptions.Self.characterBodyStunPower;
            }

            return connector["Fixed"]["stunPower"].asInt;
        }
    }

    [HideInInspector]
    public string onHitPerks                                      //the perks that are applied to a damaged target
    {
        get
        {
            return connector["Fixed"]["onHitPerks"].asString;
        }
    }

    public ExplosionBehaviour.AreaOfEffect myAoE                  //the area of effect of this object if it is an explosive
    {
        get
        {
            if (characterController != null)
            {
                return ExplosionBehaviour.AreaOfEffect.None;
            }

            return (ExplosionBehaviour.AreaOfEffect)Enum.Parse(typeof(ExplosionBehaviour.AreaOfEffect), connector["Fixed"]["AreaOfEffect"].asString);
        }
    }

    private ExplosionBehaviour.ExplosionType myExploType          //the type of explosion of this object if it is an explosive
    {
        get
        {
            if (characterController != null)
            {
                return ExplosionBehaviour.ExplosionType.None;
            }

            return (ExplosionBehaviour.ExplosionType)Enum.Parse(typeof(ExplosionBehaviour.ExplosionType), connector["Fixed"]["ExplosionType"].asString);
        }
    }

    [HideInInspector]
    public GameUnitConnector connector                            //the GameUnitConnector connected to this object
    {
        // Fetched lazily; the pool activation hook sets it to null, so the next read fetches the
        // component again.
        get
        {
            if (_connector != null)
            {
                return _connector;
            }

            _connector = GetComponent<GameUnitConnector>();

            return _connector;
        }
        set
        {
            _connector = value;
        }
    }

    private void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        connector = null;
    }

    private void Awake()
    {
        characterPrefab = GetComponent<CharacterPrefab>();
        rigidbody = GetComponent<Rigidbody>();
        characterController = GetComponent<CharacterController>();
        objectController = GetComponent<ObjectController>();
    }

    private void Start()
    {
        PooledObjectControllerBehaviour pooledSelf = GetComponent<PooledObjectControllerBehaviour>();
        // Needs a PooledObjectControllerBehaviour and an ObjectController on the same object;
        // damageDealer is taken from the ObjectController.
        pooledSelf.onActivation += onObjectActivated;

        connector = GetComponent<GameUnitConnector>();
        damageDealer = objectController.damageDealer;
    }

    /// <summary>
    /// Height of the thrower's pick point in world units: local y times the thrower's y scale, e.g.
    /// 1.2 × 1.5 = 1.8. A non-positive result is logged because the flight-time square roots below
    /// need a positive height.
    /// </summary>
    private static float getThrowingHeight(CharacterController thrower)
    {
        float rv = thrower.characterPrefab.pickedPointLocalPosition.y * thrower.transform.localScale.y;
        if (rv <= 0)
        {
            Debug.LogError(thrower.name + " " + thrower.characterPrefab.pickedPointLocalPosition.y + " " + thrower.transform.localScale.y);
        }
        return rv;
    }

    /// <summary>
    /// Unknown drag types fall back to the medium value.
    /// </summary>
    private static float getItemLandedDragValue(ThrowDragTypes dragType)
    {
        switch (dragType)
        {
            case ThrowDragTypes.Light: return GameOptions.Self.lightLandedItemDrag;
            case ThrowDragTypes.Medium: return GameOptions.Self.mediumLandedItemDrag;
            case ThrowDragTypes.Heavy: return GameOptions.Self.heavyLandedItemDrag;
            case ThrowDragTypes.Inelastic: return GameOptions.Self.inelasticLandedItemDrag;
            default: return GameOptions.Self.mediumLandedItemDrag;
        }
    }

    /// <summary>
    /// A character's flight ends at its first hit. Items take numberOfHits from Fixed data,
    /// floored, e.g. 2.7 gives 2.
    /// </summary>
    private void resetNumberOfHits()
    {
        if (characterController != null)
        {
            _numberOfHits = 1;
        }
        else
        {
            _numberOfHits = Mathf.FloorToInt(connector["Fixed"]["numberOfHits"].asFloat);
        }
    }

    private int _numberOfHits;
    public int numberOfRemainingHits
    {
        get
        {
            return _numberOfHits;
        }
    }

    public void clearBeliefsThrowScriptEnd()
    {
        appliedBeliefsThrowScriptsEnd = null;
    }

    /// <summary>
    /// damageDealer.trueDealer must be the thrower. The steps run in order: resize the collider,
    /// deviate the direction, run the thrower's scripts, reset hits, switch to the bullets layer,
    /// then apply the trajectory.
    /// </summary>
    public void startObjectThrow( Vector3 direction, float throwDistance )
    {
        CharacterController thrower = damageDealer.trueDealer;

        // The collider starts at half the item-to-thrower width ratio, clamped to 0..1, and grows
        // back to 1 over pickedColliderResizeTime; e.g. equal widths give 0.5, growing at 0.5 per
        // resize time.
        objectController.boxColliderCurrentSize = Mathf.Clamp01(objectController.boxColliderOriginalSize.x / thrower.realColliderSize.x * 0.5F);
        objectController.boxColliderResizeSpeed = (1 - objectController.boxColliderCurrentSize) / GameOptions.Self.pickedColliderResizeTime;

        //Applies a random aim error dependent to the aim radius.
        float aimRadius = thrower.currentAimRadius;

        Vector3 deviatedThrow = direction.normalized * throwDistance;
        // A sideways offset in [-aimRadius, aimRadius] at the throw distance becomes a yaw via
        // asin(offset / distance); e.g. offset 1 at distance 2 gives 30 degrees around world up.
        float yaw = UnityEngine.Random.Range(-aimRadius, aimRadius);
        yaw = Mathf.Asin(yaw / throwDistance) * Mathf.Rad2Deg;
        deviatedThrow = Quaternion.AngleAxis(yaw, Vector3.up) * deviatedThrow;

        //Calibrates throw power with distance to cover distance and arrive at 0
        float throwCalibration = GameOptions.Self.throwPowerCalibTangent * throwDistance + GameOptions.Self.throwPowerCalibIntersect;

        // Only the deviated heading is kept, because each trajectory computes its own speed.
        direction = deviatedThrow.normalized;

        _beingThrown = true;

        // The thrower's scripts run before hits are reset and may subscribe to
        // appliedBeliefsThrowScriptsEnd, which reset raises.
        thrower.applyBeliefsThrowScripts(this);

        if(characterController != null)
        {
            // A thrown character cannot recover from stun in flight; reset clears this.
            characterController.stunRecoveryDisabled = true;
        }

        resetNumberOfHits();
        // For characters only the collider's object changes layer, while items change their own
        // layer.
        if(characterPrefab != null)
        {
            characterPrefab.characterCollider.gameObject.layer = GameOptions.bulletsLayer;
        }
        else
        {
            gameObject.layer = GameOptions.bulletsLayer;
        }

        float flightTime = 0;
        flying = true;
        thrownDirection = direction;

        float directionSign;
        // Spin direction follows the sign of x, or of z when x is exactly zero; Mathf.Sign returns
        // 1 for zero.
        if (direction.x != 0)
        {
            directionSign = Mathf.Sign(direction.x);
        }
        else
        {
            directionSign = Mathf.Sign(direction.z);
        }

        switch (myThrowType)
        {
            case ThrowTypes.Frontal:

                // Frontal uses the time to fall the throw height from rest, t = sqrt(2h/g), and a
                // horizontal speed of distance/t minus calibration. E.g. h 1.8 and g 9.81 give t ≈
                // 0.61 s, so 6 units needs about 9.9 before calibration.
                flightTime = Mathf.Sqrt(2 * getThrowingHeight(thrower) / -Physics.gravity.y);

                rigidbody.AddForce(direction * (throwDistance / flightTime - throwCalibration), ForceMode.VelocityChange);

                break;

            case ThrowTypes.FrontalShuriken:

                // FrontalShuriken uses the same trajectory as Frontal.
                flightTime = Mathf.Sqrt(2 * getThrowingHeight(thrower) / -Physics.gravity.y);

                rigidbody.AddForce(direction * (throwDistance / flightTime - throwCalibration), ForceMode.VelocityChange);

                break;

            case ThrowTypes.Parabolic:

                // Parabolic adds an upward component of tan(parabolicAngle) so the launch rises at
                // that angle. The fall height includes the extra rise over the distance, and no
                // calibration is subtracted.
                direction = new Vector3(direction.x, Mathf.Tan(Mathf.Deg2Rad * GameOptions.Self.parabolicAngle), direction.z);

                flightTime = Mathf.Sqrt(2 * (getThrowingHeight(thrower) + direction.y * throwDistance) / -Physics.gravity.y);

                rigidbody.AddTorque(0, 0, GameOptions.Self.parabolicTorque * directionSign, ForceMode.Impulse);

                rigidbody.AddForce(direction * (throwDistance / flightTime), ForceMode.VelocityChange);

                break;

            case ThrowTypes.Boomerang:

                // Throws shorter than one unit fly like Frontal; hasBoomerangEffect stays false,
                // so FixedUpdate adds no boomerang forces.
                if (throwDistance < 1)
                {
                    hasBoomerangEffect = false;

                    flightTime = Mathf.Sqrt(2 * getThrowingHeight(thrower) / -Physics.gravity.y);

                    rigidbody.AddForce(direction * (throwDistance / flightTime - throwCalibration), ForceMode.VelocityChange);
                    break;
                }

                hasBoomerangEffect = true;

                float midPointLerp = GameOptions.Self.boomerangMidPointLerp;
                // returnBias grows with throw distance: it is the minimum bias at minThrowDistance
                // and the maximum bias at maxThrowDistance.
                float returnBias = Mathf.Lerp(GameOptions.Self.boomerangReturnMinBias, GameOptions.Self.boomerangReturnMaxBias, Mathf.InverseLerp(GameOptions.Self.minThrowDistance, GameOptions.Self.maxThrowDistance, throwDistance));

                // Buoyancy cuts effective gravity to (1 − buoyancy)·g, which lengthens the flight;
                // FixedUpdate applies the matching upward force each step.
                flightTime = Mathf.Sqrt(2 * getThrowingHeight(thrower) / -((1 - GameOptions.Self.boomerangBuoyancy) * Physics.gravity.y));
                // Constant backward acceleration, e.g. distance 6, returnBias 2, midPointLerp 0.5
                // and t 1 give 2·(6 − 1) / (1·0.25) = 40; the launch speed is then 2/1 plus the
                // start percentage × 40 × 1.
                boomerangAcceleration = (2 * (throwDistance - returnBias * midPointLerp)) / (flightTime * midPointLerp * (1 - midPointLerp));

                float boomerangVelocity = (returnBias / flightTime) + GameOptions.Self.boomerangStartVelocityPercentage * boomerangAcceleration * flightTime;

                //Add spin to boomerang during flight
                rigidbody.AddTorque(0, 0, GameOptions.Self.boomerangTorque * directionSign, ForceMode.Impulse);

                rigidbody.AddForce(direction * boomerangVelocity, ForceMode.VelocityChange);

                break;
        }
    }

    public static void defaultThrow(ObjectController myself, Vector3 direction, float throwDistance, Vector3 throwStartPosition)
    {
        float flightTime;

        // Flight time comes from the start height plus direction.y × distance, and velocity is
        // distance/time along direction as given, without normalising it.
        flightTime = Mathf.Sqrt(2 * (throwStartPosition.y + direction.y * throwDistance) / -Physics.gravity.y);

        myself.GetComponent<Rigidbody>().AddForce(direction * (throwDistance / flightTime), ForceMode.VelocityChange);

    }

    /// <summary>
    /// Landing in liquid ends the throw at once through reset.
    /// </summary>
    public void onLiquidCollision()
    {
        reset();
        return;
    }

    /// <summary>
    /// The explosion is deferred to LateUpdate; the return value tells the caller whether one was
    /// scheduled.
    /// </summary>
    public bool checkExplosion()
    {
        if (isExplosive)
        {
            explodeAsap = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when the flight stops. Kill-on-hit objects return false and are removed in
    /// LateUpdate. Otherwise each collision uses up one hit, and hitting a non-character or running
    /// out of hits stops the flight on the pickable layer; e.g. numberOfHits 3 passes two
    /// characters and stops on the third.
    /// </summary>
    public bool processCollision(bool isCharacter)
    {
        if (killOnHit)
        {
            if(collidedAndKilled != null)
            {
                collidedAndKilled(damageDealer.trueDealer);
            }
            killAsap = true;
            return false;
        }
      
        _numberOfHits--;

        if ( (!isCharacter) || (numberOfRemainingHits <= 0) )
        {
            if(collidedAndStops != null)
            {
                collidedAndStops(damageDealer.trueDealer);
            }
            if (characterPrefab != null)
            {
                characterPrefab.characterCollider.gameObject.layer = GameOptions.pickableLayer;
            }
            else
            {
                gameObject.layer = GameOptions.pickableLayer;
            }
            return true;
        }

        if(collidedAndContinues != null)
        {
            collidedAndContinues(damageDealer.trueDealer);
        }
        return false;
    }

    /// <summary>
    /// Spawns the explosion with this item's scaled impact, stun, perks, area and element, credited
    /// to the thrower. It lists any loot dropped here as objects the explosion avoids, then removes
    /// the item's unit.
    /// </summary>
    private void explode()
    {
        Component explosion = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Explosion", transform.position, Quaternion.identity, null);

        ExplosionBehaviour behaviour = explosion.gameObject.GetComponent<ExplosionBehaviour>();

        behaviour.setupExplosionParameters(thrownImpactPower, stunPower, onHitPerks, myAoE, myExploType, connector["Fixed"]["element"].asString, damageDealer.trueDealer);

        List<GameUnit> droppedLoot = LootSystem.rollAndDropLoot(connector, damageDealer.trueDealer);

        if (droppedLoot != null)
        {
            foreach (GameUnit lootUnit in droppedLoot)
            {
                ObjectController objController = lootUnit.gameObject.GetComponent<ObjectController>();
                if (objController != null)
                {
                    behaviour.objectsToAvoid.Add(objController);
                }
            }
        }

        SceneManager.Self.RemoveGameUnit(connector.gameUnit);
    }

    private void killMeOnHit()
    {
        // Rolls loot before the unit is removed, while the connector still refers to it.
        LootSystem.rollAndDropLoot(connector, damageDealer.trueDealer);
        SceneManager.Self.RemoveGameUnit(GetComponent<GameUnitConnector>().gameUnit);
    }

    void OnMarker()
    {      
        // Destroys only this component, not the game object.
        Destroy(this);
    }

    private bool killAsap = false;
    private bool explodeAsap = false;
    private bool hasBoomerangEffect = false;
    /// <summary>
    /// At most one action runs per frame, explosion first; each flag is cleared after its action
    /// runs.
    /// </summary>
    private void LateUpdate()
    {
        if (explodeAsap)
        {
            explode();
            explodeAsap = false;
            return;
        }

        if (killAsap)
        {
            killMeOnHit();
            killAsap = false;
            return;
        }
    }

    private bool _beingThrown = false;
    private void FixedUpdate()
    {
        // No throw physics is applied to kinematic bodies, characters or objects flagged
        // noDmgFlight.
        if (rigidbody.isKinematic || characterPrefab != null || objectController.noDmgFlight)
        {
            return;
        }

        //if this item is waiting in the floor, apply drag by the end. stop when it doesn't move
        if (!flying)
        {
            if (!rigidbody.IsSleeping())
            {
                // On the ground, horizontal velocity shrinks by drag × dt each step, e.g. drag 5
                // at 0.02 s removes 10% per step; vertical velocity is untouched.
                rigidbody.velocity -= new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z) * getItemLandedDragValue(myDragType) * Time.fixedDeltaTime;
            }
            return;
        }

        //if thrown, check for boomerang effect and apply it
        if (myThrowType == ThrowTypes.Boomerang)
        {
            if (hasBoomerangEffect)
            {
                // Buoyancy cancels part of gravity, and the constant acceleration against the
                // original throw direction slows the item and then pulls it back.
                rigidbody.AddForce(Vector3.up * -Physics.gravity.y * GameOptions.Self.boomerangBuoyancy, ForceMode.Acceleration);
                rigidbody.AddForce(-(thrownDirection.Value) * boomerangAcceleration, ForceMode.Acceleration);
            }
        } 
    }

    /// <summary>
    /// True from startObjectThrow until reset.
    /// </summary>
    public bool beingThrown
    {
        get
        {
            return _beingThrown;
        }
    }

    /// <summary>
    /// The end-of-throw handlers run and are cleared here; characters return to the character
    /// layer, items to the pickable layer.
    /// </summary>
    public void reset()
    {
        if (characterController != null)
        {
            characterController.stunRecoveryDisabled = false;
        }
        if(appliedBeliefsThrowScriptsEnd != null)
        {
            appliedBeliefsThrowScriptsEnd();
            clearBeliefsThrowScriptEnd();
        }
        _beingThrown = false;
        flying = false;
        thrownDirection = null;
        boomerangAcceleration = 0;
        if (characterPrefab != null)
        {
            characterPrefab.characterCollider.gameObject.layer = GameOptions.characterLayer;
        }
        else
        {
            gameObject.layer = GameOptions.pickableLayer;
        }
    }

    /// <summary>
    /// Clamps the aimed distance to [min, max + bonus], e.g. min 2, max 8 and bonus 1 turn an aim
    /// of 12 into 9.
    /// </summary>
    public static float getThrowDistance(float aimDistance, float throwDistanceBonus)
    {
        return Mathf.Clamp(aimDistance, GameOptions.Self.minThrowDistance, GameOptions.Self.maxThrowDistance + throwDistanceBonus);
    }

    /// <summary>
    /// Maps 0..1 onto min..max + bonus; Mathf.Lerp clamps its factor, so values above 1 give max +
    /// bonus.
    /// </summary>
    public static float getLerpedThrowDistance(float normalizedAimDistance, float throwDistanceBonus)
    {
        return Mathf.Lerp(GameOptions.Self.minThrowDistance, GameOptions.Self.maxThrowDistance + throwDistanceBonus, normalizedAimDistance);
    }
}
