/*
 * At the activation point, plays a sound and shows an effect. It then applies an undodgeable hit
 * to the character itself with the configured damage, stun, perks and element, and finishes.
 * _initAction first applies the animated defaults. It then copies these values from the item when
 * one is connected, and maps the element to name parts for the effect and sound.
 */
using UnityEngine;
public class CharacterActionSelfEffect : CharacterActionAnimated
{
    public int impactPower = 0;
    public int stunPower;
    public string onHitPerks;
    public string element;
    string gfxElement;
    string sfxElement;

	protected override void _initAction()
	{
		base._initAction();
		// Item values replace the inspector values only when an item connector exists.
		if (itemConnector != null)
		{
			impactPower = itemBaseDamage;
			stunPower = itemBaseStun;
			onHitPerks = itemOnHitPerks;
			element = itemBaseElement;
		}

		// For example, poison uses the Poison shockwave with Slime sounds; an unknown or null
		// element shows the Air shockwave and plays no element sound.
		switch (element)
		{
			case "fire":
				{
					gfxElement = "Fire";
					sfxElement = "Fire";
				}
				break;

			case "poison":
				{
					gfxElement = "Poison";
					sfxElement = "Slime";
				}
				break;

			case "slime":
				{
					gfxElement = "Slime";
					sfxElement = "Slime";
				}
				break;

			case "air":
				{
					gfxElement = "Air";
					sfxElement = "Air";
				}
				break;

			default:
				{
					gfxElement = "Air";
					sfxElement = null;
				}
				break;
		}
	}

	protected override void _animatedActionActivation()
	{
		// An item's own sfx and gfx take precedence over the element-derived explosion sound and
		// shockwave.
		if (!itemActionSfx.IsNullOrEmpty())
		{
			EvilAudioManager.Self.PlaySFX3D("3DSOUND", itemActionSfx, controller.transform);
		}
		else if (sfxElement != null)
        {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosion" + sfxElement + "S", controller.transform);
        }

        // display gfx
        if (!itemActionGfx.IsNullOrEmpty())
        {
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + itemActionGfx, controller.transform.position + Vector3.forward * 0.2f);
        }
        else
        {
		    // The element shockwave, such as ExplosionShockwaveFire, is laid flat by the 90° x
		    // rotation with a random spin and a radius of 1.
		    SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwave" + gfxElement, controller.transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(90f, 0f, UnityEngine.Random.Range(0, 360))).GetComponent<ExplosionAreaTween>().setRadius(1.0f);
        }

        DamageDealer.dealGenericDamage(controller.damageReceiver, impactPower, stunPower, onHitPerks, element, controller, DamageDealerTypes.Self, DamageDealer.HitFlags.CannotBeDodged);

        animStateBusy = false;
        actionIsActive = false;

        finishAction();
    }
}
