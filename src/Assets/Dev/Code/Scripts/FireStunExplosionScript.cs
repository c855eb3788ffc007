/*
 * Each time the character is stunned, spawns a medium fire explosion at its position with power
 * 101, attributed to the character itself.
 */
using UnityEngine;

public class FireStunExplosionScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        characterController.onStunned += explodeOnStun;
    }

    void OnDestroy()
    {
        characterController.onStunned -= explodeOnStun;
    }
    
    private void explodeOnStun()
    {
        // Smaller than the death variant: skill power 10 gives 0.3 × 10 = 3.
        int explosionSelfDamage = Mathf.RoundToInt(0.3f * characterController.skillPower);
        int explosionPower = 101;
        ExplosionBehaviour eb = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/Explosion", transform.position, Quaternion.identity).gameObject.GetComponent<ExplosionBehaviour>();
        eb.setupExplosionParameters(explosionSelfDamage, explosionPower, string.Empty, ExplosionBehaviour.AreaOfEffect.Medium, ExplosionBehaviour.ExplosionType.Fire, "fire", characterController);
    }
}
