/*
 * Drops one meteor through MeteorRainScript around rainCenter, with a launch shockwave and sound
 * at the caster, then succeeds immediately. The element chosen at init picks the effect prefab and
 * sound name suffixes. Units the meteor spawns can be added to a counted group of the NPC's
 * targeting behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcActionCallMeteor : CharacterActionAnimated
{
    public Vector3 rainCenter;
    public float rainTargetRadius;
    public string[] hittableTags;
    public string meteorBulletName;
    public int meteorDamage;
    public int meteorStun;
    public string meteorPerks;
    public CharacterController trueDealer;
    public string element;
    private string gfxElement;
    private string sfxElement;

    public MeteorRainScript.OnMeteorSpawned onMeteorSpawned;

    public string addChildToGroup;

    protected override void _initAction()
    {
        base._initAction();
        // Maps the element to prefab and sound suffixes; unknown or null elements fall back to
        // Air, and poison reuses the Slime sound.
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
            default:
                gfxElement = "Air";
                sfxElement = "Air";
                break;
        }
    }

    protected override void _animatedActionActivation()
    {
        // The shockwave lies flat just above the caster's feet, with a random spin about its axis.
        ExplosionAreaTween explosion = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwave" + gfxElement, controller.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(90, 0, Random.Range(0, 360)), null).GetComponent<ExplosionAreaTween>();
        explosion.setRadius(1);

        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosion" + sfxElement + "S", controller.transform, EvilAudioManager.LoopType.NoLoop);

        Vector3 fireOutPos;
        // Passes the damage, tag, perk and callback settings straight to
        // MeteorRainScript.fireOneMeteor, which also returns a launch position through fireOutPos.
        DroppedBulletBehaviour meteor = MeteorRainScript.fireOneMeteor(rainCenter, rainTargetRadius, hittableTags, meteorBulletName, meteorDamage, meteorStun, meteorPerks, trueDealer, onMeteorSpawned, out fireOutPos);

        if (!addChildToGroup.IsNullOrEmpty())
        {
            // Units spawned by the meteor join the named counted-child group.
            meteor.onBulletSpawn += delegate (List<GameUnit> spawnList)
            {
                foreach (GameUnit entity in spawnList)
                {
                    npcController.targetingBehaviour.addCountedChild(entity.gameObject.GetComponent<ObjectController>(), addChildToGroup);
                }
            };
        }

        finishAction(true);
    }
}
