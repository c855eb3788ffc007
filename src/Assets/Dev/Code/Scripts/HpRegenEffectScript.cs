/*
 * Keeps the controller's hpRegen counter raised while this script exists; instances stack.
 */
using UnityEngine;

public class HpRegenEffectScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.hpRegenActiveCounter++;
    }

    void OnDestroy()
    {
        characterController.hpRegenActiveCounter--;
    }
    
}
