/*
 * Dashes the NPC along a fixed direction. Speed grows while the travelled distance is short,
 * shrinks beyond it, and the dash ends once speed falls to 0.1 or below. Contact with a character
 * carrying one of hitTags either fires onChargeHit alone, or knocks the target aside, spawns a hit
 * effect and deals damage. The dashing animator flag is set at start and cleared when the dash
 * ends or is reset.
 */
using UnityEngine;

public class NpcActionCharge : CharacterActionWarned
{
    public bool useCallbackEffect;   
    public float acceleration;
    public Vector3 direction;
    float _distanceSquared;
    /// <summary>
    /// Values below minimumChargeDistance (3) are stored as 3; the value is a squared distance.
    /// </summary>
    public float distanceSquared
    {
        get
        {
            return _distanceSquared;
        }
        set
        {
            _distanceSquared = Mathf.Max(value, minimumChargeDistance);
        }
    }
    public int damage;
    public float force;
    public string perksToApply;
    public string damageType;
    public string[] hitTags;

    public CharacterController.Action.OnActionEvent onChargeEnded;
    public CharacterController.Action.OnActionEvent onChargeHit;
    float minimumChargeDistance = 3;
    float elapsedDistance;
    float currentSpeed;
    float factorSquare;

    protected override void _initAction()
    {
    }

    protected override void _startWarnedAction()
    {
        // Precomputed so each frame's factor is 1 - elapsed²/distanceSquared.
        factorSquare = (-1) * (1 / distanceSquared);
        currentSpeed = 0;
        elapsedDistance = 0;

        controller.animatorSetBool("dashing", true);
        controller.animatorSetTrigger("startDash");
    }

    protected override void _handleWarnedAction()
    {
        float deltaTime = EvilTimer.deltaTime(0);

        // With distanceSquared 16 the factor is 0.75 at elapsed 2, 0 at 4 and -0.5625 at 5. Speed
        // therefore peaks where elapsed distance equals the square root and then falls.
        currentSpeed += (factorSquare * (elapsedDistance * elapsedDistance) + 1) * acceleration * deltaTime;

        // Also checked on the first frame: if acceleration times that frame's delta is 0.1 or
        // less, the charge ends at once.
        if (currentSpeed <= 0.1f)
        {
            controller.animatorSetBool("dashing", false);

            if (onChargeEnded != null)
            {
                onChargeEnded();
            }

            finishAction(true);
            return;
        }

        float travelledDistance = currentSpeed * deltaTime;
        elapsedDistance += travelledDistance;

        // The move vector is direction times speed, while the elapsed distance is tracked
        // separately as speed times delta.
        Vector3 movement = direction * currentSpeed;
        controller.move(movement.x, movement.z, false, true);
    }

    /// <summary>
    /// Ignores targets without any of hitTags, so a null hitTags matches nobody. With
    /// useCallbackEffect the callback replaces knockback, effect and damage.
    /// </summary>
    public override void onCharacterContact(CharacterController target)
    {
        bool isValidTarget = false;
        if (hitTags != null)
        {
            for (int i = 0; i < hitTags.Length; i++)
            {
                if (target.connector.gameUnit.isTagged(hitTags[i]))
                {
                    isValidTarget = true;
                    break;
                }
            }
        }
        if (!isValidTarget)
        {
            return;
        }

        if (useCallbackEffect)
        {
            if (onChargeHit != null)
            {
                onChargeHit();
            }
            return;
        }   

        Vector3 chargedCharacterDirection = target.transform.position - controller.transform.position;
        // Expresses the offset in the charge's own frame, so x >= 0 means the target is on or to
        // the right of the charge line.
        chargedCharacterDirection = Quaternion.Inverse(Quaternion.LookRotation(direction)) * chargedCharacterDirection;

        Vector3 forcedMovementDir = Vector3.zero;
        // The push is the direction away from the charger turned 45 degrees toward the target's
        // own side, shoving it out of the charge path.
        if (chargedCharacterDirection.x >= 0)
        {
            forcedMovementDir = Quaternion.Euler(0, 45, 0) * (target.transform.position - controller.transform.position).normalized;
        }
        else
        {
            forcedMovementDir = Quaternion.Euler(0, -45, 0) * (target.transform.position - controller.transform.position).normalized;
        }

        target.force = forcedMovementDir * force;

        // The effect sits half the offset beyond the target, raised 0.75 units and nudged 0.2
        // along world forward.
        hitEffect(target.transform.position + (target.transform.position - controller.transform.position) * 0.5f + Vector3.up * 0.75f + Vector3.forward * 0.2f);

        DamageDealer.dealGenericDamage(target.damageReceiver, damage, 0, perksToApply, damageType, controller, DamageDealerTypes.Bullet, DamageDealer.HitFlags.None);
    }

    public void hitEffect(Vector3 pos)
    {
        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/GenericHit", pos, Quaternion.identity, null);
    }

    protected override void _resetAction()
    {
        controller.animatorSetBool("dashing", false);
    }
}
