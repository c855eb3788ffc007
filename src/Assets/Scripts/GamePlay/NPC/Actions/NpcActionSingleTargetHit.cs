/*
 * Finds characters with one of hitTags within radius, lets setTargetByCriteria pick a single main
 * target, and strikes it with undodgeable damage. Small shockwaves appear at the caster and the
 * target. The element chosen at init picks the shockwave prefab and sound suffix, and it is also
 * passed as the damage type. Finding no valid target ends the action with failure.
 */
using UnityEngine;

using System;

public class NpcActionSingleTargetHit : CharacterActionAnimated
{
    /// <summary>
    /// Called once per valid candidate with the running choice by ref, and the callback decides
    /// whether to replace it. The final target is whatever it leaves after the last candidate, so
    /// the callback must be set whenever any candidate qualifies.
    /// </summary>
    public delegate void SetMainTarget(CharacterController validTarget, ref CharacterController currentMainTarget);
    public SetMainTarget setTargetByCriteria;
    public float radius;
    public int impactPower;
    public int stunPower;
    public string onHitPerks;
    public string[] hitTags;
    public string element;

    private string gfxElement;
    private string sfxElement;

    protected override void _initAction()
    {
        base._initAction();
        // An explicit air plays the Air sound, but any other unknown or null value uses Air
        // visuals with no sound.
        switch (element)
        {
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

    protected override void _animatedActionActivation()
    {
        // Fills the shared GameOptions.detectedColliders buffer, so only as many colliders as that
        // buffer holds are returned.
        int collisions = Physics.OverlapSphereNonAlloc(controller.transform.position, this.radius, GameOptions.detectedColliders, 1 << GameOptions.characterLayer);

        CharacterController mainTarget = null;
        for (int i = 0; i < collisions; i++)
        {
            // Colliders may sit on child objects, so the root's CharacterController is used; roots
            // without one are skipped.
            CharacterController collidedController = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<CharacterController>();
            if (collidedController == null)
            {
                continue;
            }

            bool isValidTarget = false;
            if (hitTags != null)
            {
                for (int t = 0; t < this.hitTags.Length; t++)
                {
                    if (collidedController.connector.gameUnit.isTagged(this.hitTags[t]))
                    {
                        isValidTarget = true;
                        break;
                    }
                }
            }

            if (isValidTarget)
            {
                setTargetByCriteria(collidedController, ref mainTarget);
            }
        }

        if (mainTarget != null)
        {
            if (!controller.characterPrefab.immovable)
            {
                controller.animatorSetTrigger("powerActivation");
            }

            ExplosionAreaTween explosion = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwave" + gfxElement, controller.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(90, 0, UnityEngine.Random.Range(0, 360)), null).GetComponent<ExplosionAreaTween>();
            explosion.setRadius(0.3f);

            if (this.sfxElement!=null)
            {
                EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosion" + this.sfxElement + "S", controller.transform, EvilAudioManager.LoopType.NoLoop);
            }

            ExplosionAreaTween explosionHit = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwave" + gfxElement, mainTarget.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(90, 0, UnityEngine.Random.Range(0, 360)), null).GetComponent<ExplosionAreaTween>();
            explosionHit.setRadius(0.3f);
            // The element string is passed as the damage type.
            DamageDealer.dealGenericDamage(mainTarget.damageReceiver, impactPower, stunPower, onHitPerks, element, controller, DamageDealerTypes.Bullet, DamageDealer.HitFlags.CannotBeDodged);
        }
        else
        {
            finishAction(false);
            return;
        }
        finishAction(true);
    }
}
