/*
 * In the character's damage pre-processing, a critical hit has a 20% chance to become a mortal
 * strike with a global HighNoon sound; the handler is removed on destroy.
 */
using UnityEngine;

public class Set_HighNoonScript : PerkScript
{
    private float procChance = 20;
    // Use this for initialization
    void Start()
    {
        characterController.onDamagePreProcessing += procEvent;

    }
    void procEvent(ref int impactPower, ref string perksToApply, ref string damagingElement, ref bool isCriticalHit, ref DamageDealer.HitFlags flags, CharacterController target)
    {
        // Range yields 0–99, so 20 of 100 values pass; the crit flag is cleared before
        // makeMortalStrike rewrites the hit.
        if (isCriticalHit && UnityEngine.Random.Range(0, 100) < procChance)
        {
            isCriticalHit = false;
            EvilAudioManager.Self.PlaySFX("GLOBAL", "HighNoon", EvilAudioManager.LoopType.NoLoop);
            DamageReceiver.makeMortalStrike(ref impactPower, ref damagingElement, ref flags, target);

        }
    }

    void OnDestroy()
    {
        characterController.onDamagePreProcessing -= procEvent;
    }
}
