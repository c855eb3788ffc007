/*
 * Plays a sound and spawns an explosion effect at the character, then damages every character
 * within the radius whose unit carries at least one of the hit tags, and ends the action.
 * _initAction copies item stats over the field values when an item connector exists and turns the
 * element into effect and sound name suffixes. Activation reads those suffixes, so _initAction has
 * to run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Action that triggers an elemental area effect around the character
/// </summary>
public class CharacterActionSphereEffect : CharacterActionAnimated {
    public float radius;
    public int impactPower;
    public int stunPower;
    public string onHitPerks;
    public string[] hitTags;
    public string element;
    /// <summary>
    /// Suffix added to the shockwave prefab name when the item supplies no effect of its own.
    /// </summary>
    string gfxElement;
    string sfxElement;

    static System.Collections.Generic.Dictionary<string, int> channels;

    protected override void _initAction() {
        base._initAction();
        // Item based overrides
        if (itemConnector != null) {
            // With an item connector, the item's area, damage, stun, perks, tags and element
            // replace the values set on the fields.
            radius = itemBaseAreaOfEffect;
            impactPower = itemBaseDamage;
            stunPower = itemBaseStun;
            onHitPerks = itemOnHitPerks;
            hitTags = itemHitTags;
            element = itemBaseElement;
        }
        // For example, "poison" gives the "Poison" shockwave but the "Slime" sound. A null or
        // unknown element gives the "Air" shockwave and no element sound.
        switch (element) {
            case "fire":
                gfxElement = "Fire";
                sfxElement = "Fire";
                break;
            case "poison":
                gfxElement = "Poison";
                sfxElement = "Slime";
                break;
            case "slime":
                gfxElement = "Slime";
                sfxElement = "Slime";
                break;
            case "air":
                gfxElement = "Air";
                sfxElement = "Air";
                break;
            default:
                gfxElement = "Air";
                sfxElement = null;
                break;
        }
    }

    protected override void _animatedActionActivation() {
        // Create sound
        if (!itemActionSfx.IsNullOrEmpty()) {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", itemActionSfx, controller.transform, EvilAudioManager.LoopType.NoLoop);
        } else if (sfxElement != null) {
            EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosion" + sfxElement + "M", controller.transform, EvilAudioManager.LoopType.NoLoop);
        }

        // Graphics Effect
        if (!itemActionGfx.IsNullOrEmpty()) {
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + itemActionGfx, controller.transform.position + Vector3.forward * 0.2f, Quaternion.identity);
        } else {
            // The prefab is tipped 90 degrees on X and given a random spin about Z. This places it
            // just above the character, and its tween radius is set to 1.
            SceneManager.Self.AddGamePrefab("StaticObjects/Effects/" + "ExplosionShockwave" + gfxElement, controller.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(90, 0, UnityEngine.Random.Range(0, 360)))
                .GetComponent<ExplosionAreaTween>().setRadius(1);
        }

        // Get the character
        int hitColliders = Physics.OverlapSphereNonAlloc(controller.transform.position, radius, GameOptions.detectedColliders, 1 << GameOptions.characterLayer); ;
        // Only the first hitColliders entries of the shared buffer hold this query's results, so
        // the buffer's length caps how many characters can be hit.
        for (int i = 0; i < hitColliders; i++) {
            CharacterController hitController = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<CharacterController>();
            // Colliders whose root object has no CharacterController are skipped.
            if (hitController == null) {
                continue;
            }

            // Check character tags
            bool characterAffected = false;
            // A null or empty hitTags array leaves every character unaffected. Matching any one
            // tag is enough.
            if (hitTags != null) {
                for (int j = 0; j < hitTags.Length; j++) {
                    if (hitController.connector.gameUnit.isTagged(hitTags[j])) {
                        characterAffected = true;
                        break;
                    }
                }
            }

            //Apply the effect
            if (characterAffected) {
                // The area damage is flagged so that it cannot be dodged.
                DamageDealer.dealGenericDamage(hitController.damageReceiver, impactPower, stunPower, onHitPerks, element, controller, DamageDealerTypes.AreaEffect, DamageDealer.HitFlags.CannotBeDodged);
            }
        }

        // Deactivate this action
        animStateBusy = false;
        // The busy and active flags are cleared before finishAction(true) reports completion.
        actionIsActive = false;
        finishAction(true);
    }
}
