/*
 * Keeps the controller's slimeDrip counter raised while this script exists; instances stack.
 */
using UnityEngine;

public class SlimeDripEffectScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.slimeDripActiveCounter++;
    }

    void OnDestroy()
    {
        characterController.slimeDripActiveCounter--;
    }
}
