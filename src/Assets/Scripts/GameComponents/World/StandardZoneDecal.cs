using UnityEngine;

// A harmful zone left on the ground by a character (a bullet's splash, a death explosion): its area traps deal
// their damage on behalf of the owner, hit the owner's hitTags side (OPPOSITE: the owner's foes) and, when
// damageFactor is set, deal that share of the owner's power.
public class StandardZoneDecal : MonoBehaviour
{
    public string hitTags = "OPPOSITE";
    public float damageFactor;

    public void setupDecal(CharacterController owner)
    {
        if (owner == null)
            return;

        foreach (AreaTrap trap in GetComponentsInChildren<AreaTrap>(true))
        {
            trap.setTrapTrueDealer(owner);
            trap.hittableTags = DamageDealer.friendOrFoeTagTranslator(owner.connector.gameUnit, hitTags);
            if (damageFactor != 0)
                trap.damage = Mathf.RoundToInt(damageFactor * owner.skillPower);
        }
    }
}
