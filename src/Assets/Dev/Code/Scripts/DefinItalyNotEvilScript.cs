/*
 * On each kill of another character, passes itself a negative damage amount scaled by the victim's
 * tier and its own skill power.
 */
using UnityEngine;

public class DefinItalyNotEvilScript : PerkScript
{
    DamageDealer damageDealer;

    // Use this for initialization
    void Start()
    {
        characterController.onKilledTarget += onKill;
    }
    
    void OnDestroy()
    {
        characterController.onKilledTarget -= onKill;
    }

    private void onKill(CharacterController target)
    {
        if (target == characterController)
            return;
        // Tier 4 at skill power 5 gives 4 × 0.5 × 5 = 10, so -10 is passed.
        int selfHeal = -Mathf.RoundToInt(target.tier * 0.5f*characterController.skillPower);
        DamageDealer.dealGenericDamage(characterController.damageReceiver, selfHeal, 0, string.Empty, "true", characterController, DamageDealerTypes.Logic, DamageDealer.HitFlags.None, 0);
    }
    

}
