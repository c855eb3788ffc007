/*
 * Configures the animated badge as DodgeBoostEffect with the blip sound.
 */
using UnityEngine;

public class DodgeBoostEffectScript : AnimatedBadgeEffectScript
{

    protected override void setupBadge()
    {
        effectName = "DodgeBoostEffect";
        soundName = "blip";
    }
}
