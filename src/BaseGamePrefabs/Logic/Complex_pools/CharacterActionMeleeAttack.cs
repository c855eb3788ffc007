/*
 * Base for bullet-based attacks. Subclasses override _setupAttack to choose a bullet and an
 * attackType, and that setter fills the trigger, melee type and timings used by the animated base.
 * On init the melee type is passed to the animator. On start a strike sound plays and the bullet
 * direction and optional range are captured. At the activation frame, a forward bullet is created
 * from the fire point with the item's damage, stun, perks and element.
 */
using UnityEngine;
public class CharacterActionMeleeAttack : CharacterActionAnimated
{
	/// <summary>
	/// This property is write-only. Each known name sets all four timing fields; for example,
	/// meleeHeavy gives type 2, activation at 7 × 0.033 = 0.231, and end at 0.6. An unknown name
	/// only logs an error and leaves the previous values in place.
	/// </summary>
	protected string attackType
	{
		set
		{
			switch (value)
			{
				case "meleeBite":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 0;
						animationTime = 0.4f;
						activationFrame = 5.0f;
					}
					break;
				case "meleeLight":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 0;
						activationFrame = 2.0f;
						animationTime = 0.2f;
					}
					break;
				case "meleeMedium":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 1;
						activationFrame = 2.0f;
						animationTime = 0.3f;
					}
					break;
				case "meleeHeavy":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 2;
						activationFrame = 7.0f;
						animationTime = 0.6f;
					}
					break;
				case "pistol":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 3;
						activationFrame = 7.0f;
						animationTime = 0.6f;
					}
					break;
				case "machinegun":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 4;
						activationFrame = 3.0f;
						animationTime = 0.2f;
					}
					break;
				case "flingMedium":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 5;
						activationFrame = 2.0f;
						animationTime = 0.3f;
					}
					break;
				case "flingHeavy":
					{
						animTrigger = "meleeAttack";
						animMeleeType = 6;
						activationFrame = 7.0f;
						animationTime = 0.6f;
					}
					break;
				default:
					{
						Debug.LogError("Attack Type named " + value + " not found");
					}
					break;
			}


		}
	}

	protected virtual void _setupAttack()
	{
	}

	/// <summary>
	/// Returns true when the target carries any tag from the OPPOSITE translation and is not
	/// stunned; an empty tag list gives false.
	/// </summary>
	public override bool isTargetAllowed(CharacterController target)
	{
		string[] tagTargets = DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit, "OPPOSITE");

		for (int i = 0; i < tagTargets.Length; ++i)
		{
			if (target.connector.gameUnit.isTagged(tagTargets[i]) && !target.isStunned())
			{
				return true;
			}
		}
		return false;
	}

	protected override void _initAction()
	{
		// The base init is not called, so timings come only from attackType, with no default or
		// immovable override.
		_setupAttack();

		// A value of -1 leaves the animator's meleeAttackType unchanged.
		if (animMeleeType != -1)
		{
			controller.animatorSetFloat("meleeAttackType", animMeleeType);
		}
	}

	protected virtual void setupBulletSfx(BulletBehaviour bullet)
	{
		// The item's own sfx is used when set; otherwise the bullet uses impattoGeneric on hit.
		if (!itemActionSfx.IsNullOrEmpty())
		{
			bullet.bulletHitSfx = itemActionSfx;
		}
		else
		{ 
			bullet.bulletHitSfx = "impattoGeneric";
		}
	}

	protected int animMeleeType;
	protected string bulletName;
	public bool aimedBulletAngle = false;
    public bool aimedBulletRange = false;
    private Vector3 bulletDirection;

    protected override void _startAction()
    {
        // Direction and range are captured here, at start, so the bullet goes where the aim
        // pointed then, even if the target moves during the warning and wind-up.
        base._startAction();

		EvilAudioManager.Self.PlaySFX3D("3DSOUND", "meleeStrike", controller.transform);

		if (aimedBulletAngle)
        {
            if (controller.characterType == CharacterController.CharacterType.Player)
            {
                bulletDirection = playerController.getGizmoPointedDirection();
            }
            else
            {
                bulletDirection = npcController.target.getDirection(0f, true);
            }
        }
        else
        {
            // Unaimed attacks fire along the facing taken from the x scale's sign: (1,0,0) or
            // (-1,0,0).
            bulletDirection = new Vector3(Mathf.Sign(controller.transform.localScale.x), 0f, 0f);
        }

        // For NPCs with aimedBulletRange, the range becomes the distance to the target; -1 means
        // no override.
        if (this.aimedBulletRange && controller.characterType != CharacterController.CharacterType.Player)
        {
            overriddenRange = npcController.target.getDirection(0f, false).magnitude;
        }
        else
        {
            overriddenRange = -1f;
        }
    }

    private float overriddenRange = -1f;

    

    protected override void _animatedActionActivation()
    {
        // The spawn point is the fire point offset by direction × sizeMultiplier; for example,
        // (1,0,0) with a multiplier of 2 spawns the bullet 2 units to the right.
        ForwardBulletBehaviour newBullet = ForwardBulletBehaviour.create(bulletName, controller, controller.characterPrefab.bulletFirePoint.position + bulletDirection * controller.characterPrefab.sizeMultiplier, bulletDirection, itemBaseDamage, itemBaseStun, itemOnHitPerks, itemStopTimeInflicted);
        newBullet.bulletElement = itemBaseElement;

        if (overriddenRange != -1)
        {
            newBullet.overridableRange = overriddenRange;
        }

        setupBulletSfx(newBullet);
    }
}
