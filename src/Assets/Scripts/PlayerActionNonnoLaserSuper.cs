/*
 * Fires a stream of laser bullets for a fixed time while an aura is shown. _startAction sets the
 * animation length to the duration plus 0.5 s and resets the shooting flag. Activation at frame 11
 * turns on the aura and sets shooting, and _handleAction then fires bullets toward the pointer
 * gizmo. Ending hides the aura.
 */
using UnityEngine;

public class PlayerActionNonnoLaserSuper : CharacterActionAnimated {
    /// <summary>
    /// Seconds of firing; it also lengthens the animation and is shown as [1] in the description.
    /// </summary>
    int duration = 2;
    /// <summary>
    /// Minimum seconds between bullets, so at most 40 bullets per second.
    /// </summary>
    float bulletTimeGap = 0.025f;
    protected override int actionManaCost {
        get { return 50; }
    }

    // formula for computed values
    int bulletDamage {
        get {
            return Mathf.RoundToInt(2 + (controller.skillPower * 0.03f));
        }
    }

    public override string getComputedDescription() {
        string result = base.getComputedDescription();
        result = result.Replace("[1]", "[EC008C]" + duration + "[-]");
        result = result.Replace("[2]", "[FFB400]" + bulletDamage + "[-]");
        return result;
    }

    protected override void _startAction() {
        base._startAction();
        // The animation covers the whole firing window plus half a second.
        animationTime = 0.5f + duration;
        activationFrame = 11.0f;
        controller.animatorSetTrigger("powerActivation");
        // Cleared on every start so bullets only begin once the activation frame is reached.
        shooting = false;
    }

    protected override void _animatedActionActivation() {
        playerController.myTalkBalloon = TalkBalloonBehaviour.create(
            CatalogManager.Self["NONNOLASER_SUPER"],
            playerController.characterPrefab.flyingNumbers,
            playerController
            );

        controller.characterPrefab.laserSunAura.SetActive(true);
        shooting = true;
    }

    protected override void _animatedActionEnding() {
        controller.characterPrefab.laserSunAura.SetActive(false);
    }


    /// <summary>
    /// Set by activation and read on every _handleAction call.
    /// </summary>
    bool shooting = false;
    /// <summary>
    /// Starting at 0 lets the first bullet fire as soon as the timer passes 0.025.
    /// </summary>
    float lastBulletTime = 0.0f;
    protected override void _handleAction() {
        base._handleAction();

        // At most one bullet per call, even if several gaps have elapsed since the last one.
        if (shooting && (EvilTimer.time() > lastBulletTime + bulletTimeGap)) {
            lastBulletTime = EvilTimer.time();

            Vector3 direction = playerController.getGizmoPointedDirection();
            // Turns the character to face the side the shot goes toward.
            controller.setLookDirection(direction.x);
            // The spawn point is pushed along the aim by the character's size so the bullet starts
            // ahead of the fire point, and it hits only units on the opposite side.
            ForwardBulletBehaviour.create("LaserBullet",
                                          controller,
                                          controller.characterPrefab.bulletFirePoint.position + direction * controller.characterPrefab.sizeMultiplier,
                                          direction,
                                          bulletDamage,
                                          0,
                                          string.Empty,
                                          0,
                                          DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit, "OPPOSITE")
                                         );
        }
    }
}
