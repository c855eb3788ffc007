/*
 * Perk script that restores 1% of max health, rounded, each time its character lands a hit, and
 * spawns an HpGain effect; for example, maxHealthPoints 300 gives 3 per hit.
 */
using UnityEngine;

public class VampireLifeScript : PerkScript {
	
	float regenAmount = 0.01f;
	
	void Start() {
		characterController.onHittingTarget+=recHp;
	}
	void recHp(CharacterController target, ref DamageOutcome outcome, DamageDealerTypes damageType) {
		characterController.healthPoints+=Mathf.RoundToInt(regenAmount*characterController.maxHealthPoints);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/HpGain",playerController.transform.position,Quaternion.identity,null);
	}
	void OnDestroy() {
		playerController.onHittingTarget-=recHp;
	}
}
