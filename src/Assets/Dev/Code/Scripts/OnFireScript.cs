/*
 * Burns 4% of max health per one-second tick, with the fire element.
 */
using UnityEngine;

public class OnFireScript : GenericTickingScript
{
    protected override void setupDot()
    {
        damagePerTick = 0.04f;
        element = "fire";
    }
}
