/*
 * A trigger volume that keeps a list of the DamageReceivers whose root object enters it,
 * optionally filtered by hittableTags. OnEnter traps hit each target once when it is added. Damage
 * traps register a new AreaDamage with every tracked target each frame, and its callback applies
 * the trap. A target leaves the list on trigger exit or when its controller raises
 * onRemovedFromZone. The list is emptied when the pooled object deactivates, and Start must wire
 * up the pool events and hit flags before any of this runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaTrap : GenericTrap 
{
    /// <summary>
    /// OnEnter applies the trap once, when a target is added. Damage re-registers area damage every
    /// Update and also adds DontWakeStunned in Start.
    /// </summary>
    public AreaTrapType myTrapType;
    public string areaName;
    /// <summary>
    /// When true, targets are still tracked on enter and exit, but neither the OnEnter hit nor the
    /// per-frame registration happens.
    /// </summary>
    public bool disabled;
    /// <summary>
    /// Holds one entry per DamageReceiver. OnTriggerEnter checks this list first, so a repeated
    /// enter event for the same receiver adds no duplicate.
    /// </summary>
    private List<TrapTarget> trapTargets = new List<TrapTarget>();
    /// <summary>
    /// Passed to dealGenericDamage as the dealer. It stays null unless setTrapTrueDealer is called.
    /// </summary>
    private CharacterController trueDealer;
    private DamageDealer.HitFlags hitFlags;
    /// <summary>
    /// When null or empty, applyTrap plays the generic impact sound instead.
    /// </summary>
    public string appliedSfx;

    #region Public Functions

    /// <summary>
    /// Sets the true dealer.
    /// </summary>
    /// <param name="_trueDealer">True dealer.</param>
    public void setTrapTrueDealer(CharacterController _trueDealer)
    {
        trueDealer = _trueDealer;
    }

    #endregion

    #region Start/Update

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Used without a null check, so this object must carry a PooledObjectControllerBehaviour.
        PooledObjectControllerBehaviour objectController = GetComponent<PooledObjectControllerBehaviour>();
        objectController.onActivation += onObjectActivated;
        objectController.onDeactivation += onObjectDeactivated;
        // Trap hits cannot be dodged and can hit stunned targets. Damage traps additionally keep
        // stunned targets from waking.
        hitFlags = DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned;
        if (myTrapType == AreaTrapType.Damage)
            hitFlags |= DamageDealer.HitFlags.DontWakeStunned;
    }

    /// <summary>
    /// Raises the object activated event.
    /// </summary>
    /// <param name="myself">Myself.</param>
    private void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        // Resets the base-class _connector each time the object is taken from the pool.
        _connector = null;
    }

    /// <summary>
    /// Raises the object deactivated event.
    /// </summary>
    /// <param name="myself">Myself.</param>
    private void onObjectDeactivated(PooledObjectControllerBehaviour myself)
    {
        // Drops every tracked target when the object returns to the pool.
        trapTargets.Clear();
    }
        
    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="coll">Coll.</param>
    void OnTriggerEnter(Collider coll)
    {
        // Resolves the collider to its root object, so a child collider maps to the receiver on
        // the root. Roots with no DamageReceiver are ignored.
        DamageReceiver target = SceneManager.Self.GetRootGameObject(coll.gameObject.transform).GetComponent<DamageReceiver>();
        if (target != null && checkIfTargetIsOnList(target) == null)
        {
            bool damageable = false;
            // With no tags configured, every receiver qualifies. Otherwise a single matching tag
            // is enough.
            if (hittableTags == null || hittableTags.Length == 0)
            {
                damageable = true;
            }
            else
            {
                for (int i = 0; i < hittableTags.Length; i++)
                {
                    if (target.gameUnit.isTagged(hittableTags[i]))
                    {
                        damageable = true;
                        break;
                    }
                }
            }
            if (damageable)
            {
                ObjectController.OnEvent _onRemoved = null;
                // When the target's controller raises onRemovedFromZone, this handler looks the
                // target up again, unsubscribes itself and drops the entry. A target removed from
                // the zone without a trigger exit still leaves the list.
                _onRemoved = delegate
                {
                    TrapTarget trapTarget = checkIfTargetIsOnList(target);
                    if (trapTarget != null)
                    {
                        target.characterController.objectController.onRemovedFromZone -= trapTarget.onRemoved;
                        trapTargets.Remove(trapTarget);
                    }
                };
                // The same delegate instance is stored in the entry so that a later unsubscribe,
                // here or in OnTriggerExit, removes exactly this handler.
                trapTargets.Add(new TrapTarget(target, _onRemoved));
                target.characterController.objectController.onRemovedFromZone += _onRemoved;
                // An OnEnter target is hit again only after it leaves the list and enters anew.
                if (myTrapType == AreaTrapType.OnEnter && !disabled)
                {
                    applyTrap(target);
                }
            }
        }
    }
    

    /// <summary>
    /// Raises the trigger exit event.
    /// </summary>
    /// <param name="coll">Coll.</param>
    void OnTriggerExit(Collider coll)
    {
        DamageReceiver target = SceneManager.Self.GetRootGameObject(coll.gameObject.transform).GetComponent<DamageReceiver>();
        if (target != null)
        {
            // Unsubscribes the stored handler before removing the entry, so the removal callback
            // cannot fire later for a target that is no longer tracked.
            TrapTarget trapTarget = checkIfTargetIsOnList(target);
            if (trapTarget != null)
            {
                target.characterController.objectController.onRemovedFromZone -= trapTarget.onRemoved;
                trapTargets.Remove(trapTarget);
            }
        }
    }

    /// <summary>
    /// Checks the if target is on list.
    /// </summary>
    /// <returns>The if target is on list.</returns>
    /// <param name="_dr">D.</param>
    private TrapTarget checkIfTargetIsOnList(DamageReceiver _dr)
    {
        // Linear search by reference. Returns null when the receiver is not tracked.
        for (int i = 0; i < trapTargets.Count; i++)
        {
            if (trapTargets[i].dr == _dr)
                return trapTargets[i];
        }
        return null;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {

        if(myTrapType == AreaTrapType.Damage && !disabled)
        {
            // Each frame builds a fresh AreaDamage per target, carrying areaName and
            // activationTime. How often applyTrap actually runs depends on registerAreaDamage,
            // which receives it as the callback.
            for (int i = 0; i < trapTargets.Count; i++)
            {
                trapTargets[i].dr.registerAreaDamage(new AreaDamage(areaName, activationTime, (DamageReceiver dr) => 
                    {
                        applyTrap(dr);
                    }));
            }
        }
    }

    /// <summary>
    /// Applies the trap.
    /// </summary>
    /// <param name="dr">Dr.</param>
    private void applyTrap(DamageReceiver dr)
    {
		// Plays the sound at the trap, then deals damage using the base-class damage, stun, perks
		// and element, the true dealer, and the flags set in Start.
		if(StringExt.IsNullOrEmpty(appliedSfx))
		{
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric", transform, EvilAudioManager.LoopType.NoLoop);
		}
		else
		{
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", appliedSfx, transform, EvilAudioManager.LoopType.NoLoop);
		}
        DamageDealer.dealGenericDamage(dr, damage, stun, perksToApply, element, trueDealer, DamageDealerTypes.Trap, hitFlags, 0f);
    }

    /// <summary>
    /// Pairs a receiver with its onRemovedFromZone handler so the handler can be unsubscribed
    /// later.
    /// </summary>
    private class TrapTarget
    {
        public DamageReceiver dr;
        public float timeOnTrap;
        public ObjectController.OnEvent onRemoved;

        public TrapTarget(DamageReceiver _dr, ObjectController.OnEvent _onRemoved)
        {
            dr = _dr;
            onRemoved = _onRemoved;
        }
    }

    #endregion

}
