/*
 * Switches the prefab's player light on at start and off when the script is destroyed.
 */
using UnityEngine;

public class EnlightenmentScript : PerkScript
{
    // Use this for initialization
    void Start()
    {

        characterController.characterPrefab.playerLight.enabled = true;
    }

    void OnDestroy()
    {
        characterController.characterPrefab.playerLight.enabled = false;
    }
}
