/*
 * Keeps the controller's fireDrip counter raised while this script exists; instances stack.
 */
using UnityEngine;

public class FireDripEffectScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.fireDripActiveCounter++;
    }

    void OnDestroy()
    {
        characterController.fireDripActiveCounter--;
    }

}
