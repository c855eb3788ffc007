/*
 * Runs a ground trap as a state machine clocked by EvilTimer clock 0. Proximity traps are
 * triggered when a friend-tagged unit stays in their trigger, Triggered traps by
 * externalTriggerTrap, and Timed traps fire on their own after activationTime in Ready. Firing
 * damages every tracked target and then goes Reloading, resetting to GettingReady and back to
 * Ready, unless the charges run out. Targets are gathered by trigger enter and exit, with a
 * handler that drops a unit removed from its zone. Pool activation resets charges, timers, targets
 * and state, and an optional lifetime kills the trap.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundTrap : GenericTrap
{
    public enum GroundTrapType { Proximity, Timed, Triggered };
    [HideInInspector]
    protected StealthObject _stealthObject;
    public StealthObject stealthObject
    {
        get
        {
            // Fetched once; callers still null-check it because a trap need not have a
            // StealthObject.
            if (_stealthObject == null)
            {
                _stealthObject = GetComponent<StealthObject>();
            }
            return _stealthObject;
        }
    }

    public GroundTrapType myTrapType;
    public string activatedOnomatopeia;
    public string activatedSfx;
    /// <summary>
    /// A value of 0 or less means unlimited charges; with 3, the third activation brings the count
    /// to 0 and kills the trap.
    /// </summary>
    public int trapCharges;
    private int currentTrapCharges;
    public bool killOnExhaustion;

    public float timeToGetReady = 0.2f;

    private enum TrapState { Ready, Triggered, Exhausted, Reloading, GettingReady };

    private TrapState state;
    /// <summary>
    /// Zero means no limit; otherwise the trap is killed at once when the clock passes start time
    /// plus lifetime.
    /// </summary>
    public float trapLifetime;
    private float trapStartTime;
    private float triggerTime;
    private float cooldownTime;
    private float readyingTime;
    public Animator animator;


    public bool notReadyAtStart;
    public float triggerRadius;
    private float waitingTime;

    // Use this for initialization
    void Start()
    {
        PooledObjectControllerBehaviour pooledBehaviour = GetComponent<PooledObjectControllerBehaviour>();
        pooledBehaviour.onActivation += onObjectActivated;
        // The animator is registered once on Start and unregistered only on destroy, not on each
        // pool activation.
        GamePlayManager.registerAnimator(animator);
        if (myTrapType == GroundTrapType.Proximity)
        {
            // Proximity traps take their trigger radius from their SphereCollider.
            triggerRadius = GetComponent<SphereCollider>().radius;
        }
    }

    private void OnDestroy()
    {
        GamePlayManager.unregisterAnimator(animator);
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        // Pool reuse clears cached controllers, targets and handlers, restores charges and
        // restarts both the lifetime clock and the timed-wait clock.
        _connector = null;
        _trapController = null;
        targets.Clear();
        securityDelegates.Clear();
        currentTrapCharges = trapCharges;
        trapStartTime = EvilTimer.time(0);
        waitingTime = trapStartTime;
        if(stealthObject != null)
        {
            stealthObject.resetStealth();
        }
        if (notReadyAtStart)
        {            
            // The trap then passes through GettingReady and arms only after timeToGetReady.
            resetTrap();
        }
        else
        {
            state = TrapState.Ready;
        }
    }

    List<DamageReceiver> targets = new List<DamageReceiver>();
    Dictionary<DamageReceiver, ObjectController.OnEvent> securityDelegates = new Dictionary<DamageReceiver, ObjectController.OnEvent>();

    // Update is called once per frame
    void Update()
    {
        // While paused or exhausted, no state or lifetime check runs.
        if (GamePlayManager.gamePaused) return;

        if (state == TrapState.Exhausted) return;

        switch (myTrapType)
        {
            case GroundTrapType.Timed:
                switch (state)
                {
                    case TrapState.Ready:
                        // Timed traps count from waitingTime, which pool activation and readyTrap
                        // set; they never enter Triggered.
                        if (EvilTimer.time(0) - waitingTime >= activationTime)
                        {
                            activateTrap();
                        }
                        break;
                    case TrapState.Reloading:
                        if (EvilTimer.time(0) - cooldownTime >= resetCooldown)
                        {
                            // Calling both on the same frame lowers the animator flag and returns
                            // a timed trap to Ready at once, skipping the timeToGetReady wait.
                            resetTrap();
                            readyTrap();
                        }
                        break;
                    case TrapState.GettingReady:
                        if (EvilTimer.time(0) - readyingTime >= timeToGetReady)
                        {
                            readyTrap();
                        }
                        break;
                }
                break;
            // These types leave Ready only through triggerTrap.
            case GroundTrapType.Proximity:
            case GroundTrapType.Triggered:
                switch (state)
                {
                    case TrapState.Triggered:
                        if (EvilTimer.time(0) - triggerTime >= activationTime)
                        {
                            activateTrap();
                        }
                        break;
                    case TrapState.Reloading:
                        if (EvilTimer.time(0) - cooldownTime >= resetCooldown)
                        {
                            resetTrap();
                        }
                        break;
                    case TrapState.GettingReady:
                        if (EvilTimer.time(0) - readyingTime >= timeToGetReady)
                        {
                            readyTrap();
                        }
                        break;
                }
                break;
        }
        // The lifetime check runs for every trap type, whatever its current state.
        if (trapLifetime != 0f)
        {
            if (EvilTimer.time(0) > trapStartTime + trapLifetime)
            {
                killTrap(true);
            }
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        DamageReceiver dr = SceneManager.Self.GetRootGameObject(coll.gameObject.transform).GetComponent<DamageReceiver>();
        if (dr != null)
        {
            // Each receiver is tracked once and uses the same tag filter as explosions: no tags
            // means all receivers qualify.
            if (!targets.Contains(dr))
            {
                bool applyDamage = false;
                if (hittableTags == null || hittableTags.Length == 0)
                {
                    applyDamage = true;
                }
                else
                {
                    for (int i = 0; i < hittableTags.Length; i++) if (dr.gameUnit.isTagged(hittableTags[i])) { applyDamage = true; break; }
                }

                if (applyDamage)
                {
                    targets.Add(dr);
                    ObjectController.OnEvent unregDelegate = null;
                    // The handler is declared null first so that it can unsubscribe itself; it
                    // removes the unit from targets when the unit is removed from its zone while
                    // still inside.
                    unregDelegate = delegate
                    {
                        targets.Remove(dr);
                        dr.characterController.objectController.onRemovedFromZone -= unregDelegate;
                        securityDelegates.Remove(dr);
                    };
                    dr.characterController.objectController.onRemovedFromZone += unregDelegate;
                    // The targets check above keeps each receiver's key unique in the map, so Add
                    // does not meet a duplicate.
                    securityDelegates.Add(dr, unregDelegate);
                }
            }
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        DamageReceiver dr = SceneManager.Self.GetRootGameObject(coll.gameObject.transform).GetComponent<DamageReceiver>();

        if (dr != null && targets.Contains(dr))
        {
            targets.Remove(dr);
            if (securityDelegates.ContainsKey(dr))
            {
                // The stored handler is unsubscribed so that a unit that has left no longer
                // carries it.
                dr.characterController.objectController.onRemovedFromZone -= securityDelegates[dr];
                securityDelegates.Remove(dr);
            }
        }
    }

    private void OnTriggerStay(Collider coll)
    {
        if (myTrapType != GroundTrapType.Proximity) return;
        // Only a Ready proximity trap reacts; once Triggered, further stays are ignored until the
        // cycle returns to Ready.
        if (state != TrapState.Ready) return;
        GameUnitConnector connector = SceneManager.Self.GetRootGameObject(coll.gameObject.transform).GetComponent<GameUnitConnector>();
        if (connector != null)
        {
            if (connector.gameUnit.isTagged("friend"))
            {
                triggerTrap(connector.GetComponent<CharacterController>());
            }
        }
    }

    void triggerTrap(CharacterController triggerer)
    {
        // Update fires the trap once activationTime has passed since this moment, and the trap's
        // stealth is removed when triggered.
        triggerTime = EvilTimer.time(0);
        state = TrapState.Triggered;
        FlyingNumbersGui.trapClick(transform, true, Vector3.up);
        if(stealthObject)
        {
            stealthObject.removeStealth();
        }
    }

    void activateTrap()
    {
        if(!string.IsNullOrEmpty(activatedSfx))
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", activatedSfx, transform, EvilAudioManager.LoopType.NoLoop);
        if(!string.IsNullOrEmpty(activatedOnomatopeia))
            FlyingNumbersGui.singleTrapOnomatopoeia(activatedOnomatopeia, transform.position + Vector3.up);
        animator.SetBool("active", true);
        if (targets.Count > 0)
        {
            // The generic impact sound plays only when at least one target is inside.
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric", transform, EvilAudioManager.LoopType.NoLoop);
        }
        for (int i = 0; i < targets.Count; i++)
        {
            DamageDealer.dealGenericDamage(targets[i], damage, stun, perksToApply, element, null, DamageDealerTypes.Trap, DamageDealer.HitFlags.None, 0f);
        }
        if (currentTrapCharges > 0) currentTrapCharges--;
        if (currentTrapCharges == 0 && trapCharges > 0)
        {
            killTrap();
        }
        else
        {
            cooldownTime = EvilTimer.time(0);
            state = TrapState.Reloading;
        }
    }

    void killTrap(bool immediate = false)
    {
        // Exhausted is set before the controller is told to die, so Update stops on the next
        // frame.
        state = TrapState.Exhausted;
        trapController.suicideCharacter(immediate);
    }

    void resetTrap()
    {
        animator.SetBool("active", false);
        // Lowers the animator flag and starts the timeToGetReady wait.
        readyingTime = EvilTimer.time(0);
        state = TrapState.GettingReady;
    }

    void readyTrap()
    {
        // Restarting waitingTime makes a timed trap wait the full activationTime again.
        waitingTime = EvilTimer.time(0);
        state = TrapState.Ready;
    }

    public override void externalTriggerTrap(CharacterController trueDealer)
    {
        // An external trigger is ignored unless the trap is Ready, the same condition proximity
        // triggering uses.
        if (state == TrapState.Ready)
        {
            triggerTrap(trueDealer);
        }
    }
}
