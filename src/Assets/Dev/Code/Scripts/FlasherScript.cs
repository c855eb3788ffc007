/*
 * Re-flashes the character every frame with the anger flash colour.
 */
using UnityEngine;

public class FlasherScript : PerkScript
{
    void Update()
    {
        characterController.flashCharacter(0.3f, GameOptions.Self.angerFlashColor, "GraceFlashing", false);
    }
}
