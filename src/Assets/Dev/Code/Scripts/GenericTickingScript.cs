/*
 * Base for perk effects that act on a timer. Start lets a subclass set fields in setupDot, then
 * fixes the per-tick amount from the chosen mode. Update calls dotTick whenever more than
 * tickingTime has passed, and calls _update every frame. The default tick plays a sound and deals
 * undodgeable, non-critical damage to the host.
 */
using UnityEngine;

public class GenericTickingScript : PerkScript
{
    public enum TickApplicationMode
    {
        RelativeToMaxHealth,
        RelativeToCurrentHealth,
        Absolute
    }

    /// <summary>
    /// Defaults to RelativeToMaxHealth, the enum's first value, unless a subclass sets it.
    /// </summary>
    protected TickApplicationMode tickApplicationMode;
    protected float damagePerTick;
    protected float tickingTime = 1; 
    protected int stunPerTick;
    protected string element = "mineral";
    protected string appliedSfx;
    private float finalDotDamage;
    private float lastTickTime;


    public void overrideDamage(float _damagePerTick)
    {
        damagePerTick = _damagePerTick;
    }


    public void overrideTickingTime(float _tickingTime)
    {
        tickingTime = _tickingTime;
    }



    public void overrideStun(int _stun)
    {
        stunPerTick = _stun;
    }

    public void overrideElement(string _element)
    {
        element = _element;
    }

    public void overrideSfx(string _appliedSfx)
    {
        appliedSfx = _appliedSfx;
    }
    
    // Use this for initialization
    protected virtual void setupDot()
    {

    }

    void Start()
    {
        characterController = GetComponent<CharacterController>();
        // setupDot runs after any override calls made before Start, so values it assigns replace
        // them.
        setupDot();
        // Computed once, so later overrideDamage calls or health changes don't alter it; max HP
        // 150 at 0.04 gives 6 per tick.
        finalDotDamage = damagePerTick;

        switch (tickApplicationMode)
        {
            case TickApplicationMode.RelativeToMaxHealth:
                finalDotDamage = finalDotDamage* (float)characterController.maxHealthPoints;
                break;
            case TickApplicationMode.RelativeToCurrentHealth:
                finalDotDamage = finalDotDamage * (float)characterController.healthPoints;
                break;
            case TickApplicationMode.Absolute:
                break;
        }

        lastTickTime = EvilTimer.time();
    }

    // Update is called once per frame
    void Update()
    {
        // The comparison is strict and the timer restarts on the tick frame, so ticks come
        // slightly slower than tickingTime.
        if (EvilTimer.time() - lastTickTime > tickingTime)
        {
            dotTick();
            lastTickTime = EvilTimer.time();
        }

        _update();
    }
    protected virtual void _update()
    {

    }

    protected virtual void dotTick()
    {
        if (appliedSfx.IsNullOrEmpty())
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "impattoGeneric", transform, EvilAudioManager.LoopType.NoLoop);
        }
        else
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", appliedSfx, transform, EvilAudioManager.LoopType.NoLoop);
        }
        // Only an exact zero becomes 1; 0.3 still rounds to 0 when dealt.
        if (finalDotDamage == 0)
            finalDotDamage = 1;
            DamageDealer.dealGenericDamage(characterController.damageReceiver, Mathf.RoundToInt(finalDotDamage), stunPerTick, string.Empty, element, trueDealer, DamageDealerTypes.TickingOverTime, DamageDealer.HitFlags.NoHitAnimation | DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned | DamageDealer.HitFlags.DontWakeStunned | DamageDealer.HitFlags.CannotBeCritical, 0);
    }
}
