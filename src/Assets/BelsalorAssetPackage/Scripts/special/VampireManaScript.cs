/*
 * Perk script that restores 1% of max mana, rounded, each time its character lands a hit, and
 * spawns a ManaGain effect; for example, maxManaPoints 200 gives 2 per hit.
 */
using UnityEngine;

public class VampireManaScript : PerkScript {
	
	float regenAmount = 0.01f;
	
	void Start() {
		characterController.onHittingTarget+=recMana;
	}
	void recMana(CharacterController target, ref DamageOutcome outcome, DamageDealerTypes damageType) {
		characterController.manaPoints+=Mathf.RoundToInt(regenAmount*characterController.maxManaPoints);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ManaGain",playerController.transform.position,Quaternion.identity,null);
	}
	void OnDestroy() {
		playerController.onHittingTarget-=recMana;
	}
}
