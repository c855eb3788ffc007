/*
 * Raises the controller's egoBoost counter on start and lowers it on destroy, so instances stack.
 */
using UnityEngine;

public class EgoBoostEffectScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.egoBoostActiveCounter++;
    }

    void OnDestroy()
    {
        characterController.egoBoostActiveCounter--;
    }
    
}
