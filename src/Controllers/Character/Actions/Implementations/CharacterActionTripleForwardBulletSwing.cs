using UnityEngine;

/// <summary>
/// Triple forward bullet action performed as a heavy melee swing
/// </summary>
public class CharacterActionTripleForwardBulletSwing : CharacterActionTripleForwardBullet {

    protected override void _setupAttack() {
        bulletName = itemSpawnBullet;
        attackType = "flingHeavy";

        // Fires along the character's horizontal facing instead of the aimed direction.
        aimedBulletAngle = false;
        usageLocalizedArea = new LocalizedArea("Melee");
    }
}
