/*
 * Fires three bullets of the same kind from the same point, in the same direction and with the
 * same damage, stun and perks. The second and third get longer ranges and flight times, based on
 * the first bullet's defaults, so they land farther out. The aimedBulletAngle flag, set in
 * _setupAttack, decides whether the full aim direction is used or only its horizontal sign.
 */
using UnityEngine;

/// <summary>
/// Action that fires three forward bullets with increasing range
/// </summary>
public class CharacterActionTripleForwardBullet : CharacterActionMeleeAttack {

    protected override void _setupAttack() {
        bulletName = itemSpawnBullet;
        attackType = "pistol";

        // True keeps the exact aimed direction, including its Z part.
        aimedBulletAngle = true;
        usageLocalizedArea = new LocalizedArea("Sniper");
    }

    protected override void _animatedActionActivation() {
        // Calculate launch position and direction
        Vector3 spawnDirection;
        // Players aim with the pointing gizmo, and NPCs aim at their current target.
        if (controller.characterType == CharacterController.CharacterType.Player) {
            spawnDirection = playerController.getGizmoPointedDirection();
        } else {
            spawnDirection = npcController.target.getDirection(0, inlineZ: true);
        }
        if (!aimedBulletAngle) {
            // Snaps to pure left or right. For example, (-0.3, 0, 0.9) becomes (-1, 0, 0).
            // Mathf.Sign returns 1 for zero, so x = 0 fires right.
            spawnDirection = new Vector3(Mathf.Sign(spawnDirection.x), 0, 0);
        }

        // Spawn bullet
        ForwardBulletBehaviour firstBullet = ForwardBulletBehaviour.create(
            bulletName,
            controller,
            controller.characterPrefab.bulletFirePoint.position + spawnDirection * 0.5f * controller.characterPrefab.sizeMultiplier,
            spawnDirection,
            itemBaseDamage,
            itemBaseStun,
            itemOnHitPerks
        );
        firstBullet.bulletElement = itemBaseElement;
        // The first bullet's default range and flight time are read here as the base for the other
        // two. For example, range 10 and time 1 give 20 and 1.5 for the second bullet, then 30 and
        // 2 for the third.
        float originalBulletRange = firstBullet.range;
        float originalBulletTimeOfFlight = firstBullet.timeOfFlight;
        setupBulletSfx(firstBullet);

        ForwardBulletBehaviour secondBullet = ForwardBulletBehaviour.create(
            bulletName,
            controller,
            controller.characterPrefab.bulletFirePoint.position + spawnDirection * 0.5f * controller.characterPrefab.sizeMultiplier,
            spawnDirection,
            itemBaseDamage,
            itemBaseStun,
            itemOnHitPerks
        );
        secondBullet.bulletElement = itemBaseElement;
        // Range grows faster than flight time, so the farther bullets also travel faster.
        secondBullet.overridableRange = originalBulletRange * 2.0f;
        secondBullet.overridableTimeOfFlight = originalBulletTimeOfFlight * 1.5f;
        setupBulletSfx(secondBullet);

        ForwardBulletBehaviour thirdBullet = ForwardBulletBehaviour.create(
            bulletName,
            controller,
            controller.characterPrefab.bulletFirePoint.position + spawnDirection * 0.5f * controller.characterPrefab.sizeMultiplier,
            spawnDirection,
            itemBaseDamage,
            itemBaseStun,
            itemOnHitPerks
        );
        thirdBullet.bulletElement = itemBaseElement;
        thirdBullet.overridableRange = originalBulletRange * 3.0f;
        thirdBullet.overridableTimeOfFlight = originalBulletTimeOfFlight * 2.0f;
        setupBulletSfx(thirdBullet);
    }
}
