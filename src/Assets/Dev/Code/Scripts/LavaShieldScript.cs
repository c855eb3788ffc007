/*
 * Makes the shield a flat FireShield, rotated 90° about X.
 */
using UnityEngine;

public class LavaShieldScript : ShieldScript
{

    protected override void init()
    {

        startingRotation = Quaternion.Euler(90, 0, 0);
        isVertical = false;
        shieldEffectName = "FireShield";
    }


}
