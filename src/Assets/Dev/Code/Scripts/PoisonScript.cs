/*
 * Poisons for 1.5% of max health per one-second tick.
 */
using UnityEngine;

public class PoisonScript : GenericTickingScript
{
    protected override void setupDot()
    {
        damagePerTick = 0.015f;
        element = "poison";
    }
}
