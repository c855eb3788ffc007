/*
 * On the character's death, spawns a medium fire explosion at its position with power 101,
 * attributed to the character; the handler is removed on destroy.
 */
using UnityEngine;

public class FireSkullDeathExplosionScript : PerkScript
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
        // Scales with skill power: at 25 this is 0.8 × 25 = 20.
        int explosionSelfDamage = Mathf.RoundToInt(0.8f * characterController.skillPower);
        int explosionPower = 101;
        ExplosionBehaviour eb = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Explosion", transform.position, Quaternion.identity).gameObject.GetComponent<ExplosionBehaviour>();
        eb.setupExplosionParameters(explosionSelfDamage, explosionPower, string.Empty, ExplosionBehaviour.AreaOfEffect.Medium, ExplosionBehaviour.ExplosionType.Fire, "fire", characterController);
    }
}
