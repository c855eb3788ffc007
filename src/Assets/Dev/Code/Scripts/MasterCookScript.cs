/*
 * When the player eats, shares a quarter of the healing gained with SAME-tagged units within 18
 * units, and the share cannot be dodged.
 */
using UnityEngine;

public class MasterCookScript : PerkScript
{
    // Use this for initialization
    void Start()
    {
        playerController.damageReceiver.onEatenStuff += shareEatenHealing;
    }
    private void shareEatenHealing(int damage, CharacterController trueDealer)
    {
        int healing = -damage;
        // A 12-point heal arrives as -12; 12 × 0.25 = 3 is then passed as -3. Heals of 1 or less
        // are skipped.
        if (healing > 1)
        {
            healing = Mathf.RoundToInt(healing * 0.25f);
            DamageDealer.dealGenericSphereDamage(playerController, playerController.transform.position, 18f, "SAME", false,  -healing, 0, string.Empty, "true", DamageDealer.HitFlags.CannotBeDodged | DamageDealer.HitFlags.CanDamageStunned | DamageDealer.HitFlags.DontWakeStunned);
        }
    }

    void OnDestroy()
    {
        playerController.damageReceiver.onEatenStuff -= shareEatenHealing;
    }
}
