/*
 * On the character's death, spawns a poison shockwave and a poison splash zone, both with radius
 * 1.2 and a random rotation about Z, and plays the large slime explosion sound.
 */
using UnityEngine;
using System;

public class GreenSlimeDeathExplosionScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.onDeath += explodeOnDeath;
    }

    void OnDestroy()
    {
        characterController.onDeath -= explodeOnDeath;
    }
    
    private void explodeOnDeath()
    {
        float radius = 1.2f;
        SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwavePoison", characterController.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(90, 0, UnityEngine.Random.Range(0, 360))).GetComponent<ExplosionAreaTween>().setRadius(radius);
        // Spawned 3 units above the body; setupDecal ties the zone to this character.
        GameObject target = SceneManager.Self.AddGamePrefab("StaticObjects/CombatPrefabs/PoisonSpitSplashZone", characterController.transform.position + new Vector3(0, 3, 0), Quaternion.Euler(90, 0, UnityEngine.Random.Range(0, 360))).gameObject;
        // The same radius goes to the shockwave tween and to the zone's auto-remover.
        target.GetComponent<DecalAutoRemover>().setRadius(radius);
        StandardZoneDecal decalScript = target.GetComponent<StandardZoneDecal>();
        decalScript.setupDecal(characterController);
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "explosionSlimeL", transform, EvilAudioManager.LoopType.NoLoop);
    }

}
