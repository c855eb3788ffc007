/*
 * Shows the prefab's yellow spiked aura from start until destroy, on top of FlasherScript.
 */
using UnityEngine;

public class FlasherAuraScript : FlasherScript
{
    void Start()
    {
        characterController.characterPrefab.yellowSpikedAura.SetActive(true);
    }
    void OnDestroy()
    {
        characterController.characterPrefab.yellowSpikedAura.SetActive(false);
    }
}
