using UnityEngine;

// The base of the traps (GroundTrap, AreaTrap): what a trap deals when it goes off, how long it takes to go off
// and to reload, and which tagged units it may hit (none given: all of them). The values come from the prefab
// and can be overridden by whoever lays the trap (overrideTrapValues).
public class GenericTrap : GenericController
{
    public float activationTime;
    public float resetCooldown;
    public int damage;
    public int stun;
    public string perksToApply;
    public string element;

    [HideInInspector]
    public string[] hittableTags;

    [HideInInspector]
    protected CharacterController _trapController;

    // The character of the trap's own game unit (traps are invulnerable characters)
    public CharacterController trapController
    {
        get
        {
            if (_trapController == null)
            {
                _trapController = GetComponent<CharacterController>();
            }
            return _trapController;
        }
    }

    public void overrideTrapValues(float _activationTime, float _resetCooldown, int _damage, int _stun, string _perksToApply, string _element)
    {
        activationTime = _activationTime;
        resetCooldown = _resetCooldown;
        damage = _damage;
        stun = _stun;
        perksToApply = _perksToApply;
        element = _element;
    }

    // Sets the trap off from outside (a logic, a lever): each kind of trap decides what that means
    public virtual void externalTriggerTrap(CharacterController trueDealer)
    {
    }
}
