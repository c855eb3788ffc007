/*
 * Each second, applies the lavaShield perk to units tagged SAME through a zero-damage sphere of
 * radius 3.
 */
using UnityEngine;

public class LavaPriestScript : GenericTickingScript
{
    protected override void setupDot()
    {
        tickingTime = 1;

    }

    protected override void dotTick()
    {
        DamageDealer.dealGenericSphereDamage(characterController, characterController.transform.position, 3f, "SAME", true, 0, 0, "lavaShield" ,"true" , DamageDealer.HitFlags.None);
    }

}
