/*
 * Passes -2% of max health each second as true-element damage.
 */
using UnityEngine;

public class RegenerationScript : GenericTickingScript
{

    // Use this for initialization
    protected override void setupDot()
    {
        damagePerTick = -0.02f;
        element = "true";
    }
}
