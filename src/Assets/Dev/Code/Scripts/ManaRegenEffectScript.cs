/*
 * Keeps the controller's manaRegen counter raised while this script exists; instances stack.
 */
using UnityEngine;

public class ManaRegenEffectScript : PerkScript{
// Use this for initialization
    void Start()
    {
        characterController.manaRegenActiveCounter++;
    }

    void OnDestroy()
    {
        characterController.manaRegenActiveCounter--;
    }

}
