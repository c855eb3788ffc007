/*
 * Every 0.5 s, calls killSphere over a 6-unit radius against OPPOSITE-tagged units, replacing the
 * damage tick.
 */
using UnityEngine;

public class KillingFieldScript : GenericTickingScript
{
    protected override void setupDot()
    {
        tickingTime = 0.5f;
    }

    protected override void dotTick()
    {
        DamageDealer.killSphere(characterController, characterController.transform.position, 6f, "OPPOSITE", true);
    }
    
}
