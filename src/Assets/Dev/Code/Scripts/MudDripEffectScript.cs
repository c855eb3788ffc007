/*
 * Keeps the controller's mudDrip counter raised while this script exists; instances stack.
 */
using UnityEngine;

public class MudDripEffectScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.mudDripActiveCounter++;
    }

    void OnDestroy()
    {
        characterController.mudDripActiveCounter--;

    }
    
}
