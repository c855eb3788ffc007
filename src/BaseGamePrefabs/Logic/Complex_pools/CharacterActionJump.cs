/*
 * Launches the character into a physics-driven jump and ends it with a landing shockwave. Start
 * pays the activation price, locks movement, and sets the controller to flying without damage. It
 * then makes the rigidbody dynamic, pushes it along dirVector and upward, and moves the collider
 * to the debris layer. Each tick waits for flying to become false, then restores the layer and
 * rotation and applies the landing hit to opposite-tagged characters within radius. _resetAction
 * restores the same state and makes the rigidbody kinematic again.
 */
using UnityEngine;
public class CharacterActionJump : CharacterController.Action
{
    /// <summary>
    /// On landing, stunPower goes to the sphere damage call, and radius sizes both the shockwave
    /// effect and the damage sphere.
    /// </summary>
    int stunPower = 101;
    float radius = 1.2f;

    Rigidbody _rigidbody;
    Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                // Looked up on first use and cached afterwards.
                _rigidbody = controller.GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }

    protected override bool _allowStartAction()
    {
        // Jumping is refused while swimming.
        if (controller.isCharacterSwimming)
            return false;

        return true;
    }

    protected override void _startAction()
    {
        movementLocked = true;
        payActionActivationPrice();

        controller.flying = true;

        controller.objectController.setNoDmgFlight();

        rigidbody.isKinematic = false;
        // VelocityChange adds velocity directly, regardless of mass: dirVector times
        // itemBasePower, plus 8 upward.
        rigidbody.AddForce((controller.dirVector * itemBasePower) + (Vector3.up * 8), ForceMode.VelocityChange);
        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/new_wall_dustpuff", controller.transform.position + (Vector3.forward * 0.05f), Quaternion.Euler(0f,-180f,UnityEngine.Random.Range(-90, 90)));

        controller.animatorSetBool("jump", true);
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "actionSpring", controller.transform);

        // The collider stays on the debris layer during flight; it returns to the character layer
        // on landing or reset.
        controller.characterPrefab.characterCollider.gameObject.layer = GameOptions.debrisLayer;

		// When liquid contact is cleared on takeoff, a splash effect and sound named after the
		// last liquid element play at the liquid depth point.
		if (controller.clearLiquidContactEffect())
		{
			// spawn liquid splash
			Vector3 pos;
			controller.getLiquidDepth(out pos);
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + controller.lastLiquidTileElement + "Splash", pos);
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", controller.lastLiquidTileElement + "Splash", controller.transform);
		}
	}

    protected override void _handleAction()
    {
        // Landing is detected only by flying turning false; spin and rotation are then zeroed to
        // undo any physics rotation.
        if (!controller.flying)
        {
			controller.characterPrefab.characterCollider.gameObject.layer = GameOptions.characterLayer;
			rigidbody.angularVelocity = Vector3.zero;
            controller.transform.rotation = Quaternion.identity;
            controller.animatorSetBool("jump", false);
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosionAirM", controller.transform);

            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir", controller.transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(90f, 0f, UnityEngine.Random.Range(0, 360))).GetComponent<ExplosionAreaTween>().setRadius(radius);
            // CanDamageStunned lets the landing hit targets that are already stunned, and
            // CannotBeDodged prevents dodging.
            DamageDealer.dealGenericSphereDamage(controller, controller.transform.position, radius, "OPPOSITE", false, 0, stunPower, string.Empty, "physical", DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned);

            animStateBusy = false;
            actionIsActive = false;
            movementLocked = false;

            finishAction();
        }
    }

	protected override void _resetAction()
	{
		controller.characterPrefab.characterCollider.gameObject.layer = GameOptions.characterLayer;
		rigidbody.angularVelocity = Vector3.zero;
		controller.transform.rotation = Quaternion.identity;
		rigidbody.isKinematic = true;
		controller.animatorSetBool("jump", false);

		controller.flying = false;
	}
}
