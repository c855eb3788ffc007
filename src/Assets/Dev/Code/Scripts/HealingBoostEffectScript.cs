/*
 * Configures the animated badge as HealingBoostEffect with the blip sound.
 */
using UnityEngine;

public class HealingBoostEffectScript : AnimatedBadgeEffectScript
{
    protected override void setupBadge()
    {
        effectName = "HealingBoostEffect";
        soundName = "blip";

    }
}
