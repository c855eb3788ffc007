/*
 * Perk script that leaves a tomato splash zone when its character dies. The zone is a fire
 * shockwave of radius 1.2 plus an area that deals mineral damage to opposite-side units for 12
 * seconds. It subscribes to onDeath in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class TomatoDeathExplosionScript : PerkScript {
	
	void Start() {
		characterController.onDeath+=explodeOnDeath;
	}
	void OnDestroy() {
		characterController.onDeath-=explodeOnDeath;
	}
	
	void explodeOnDeath() {
		// The amount is 0.2 of skill power, so skillPower 60 gives 12 per hit.
		int explosionDmg = Mathf.RoundToInt(0.2f*characterController.skillPower);
		float dotTime = 12;
		float radius = 1.2f;
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveFire",characterController.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(radius);
		
		GameObject trapObject = SceneManager.Self.AddGamePrefab("StaticObjects/CombatPrefabs/TomatoSplashZone",characterController.transform.position+new Vector3(0,3,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).gameObject;
		// The object is recycled at 14 s, after fading out between 12 and 12.5 s.
		trapObject.GetComponent<EffectRecycler>().setRecycleTime(dotTime+2,false);
		DecalAutoRemover removerScript = trapObject.GetComponent<DecalAutoRemover>();
		removerScript.setRadius(radius);
		removerScript.setFadeTimes(dotTime, dotTime+0.5f);
		AreaTrap trapScript = trapObject.GetComponent<AreaTrap>();
		// The trap uses explosionDmg as its damage with the mineral type.
		trapScript.overrideTrapValues(0.5f,0,explosionDmg,0,null,"mineral");
		// Only units on the dead character's opposite side are hit.
		trapScript.hittableTags = DamageDealer.friendOrFoeTagTranslator(characterController.connector.gameUnit,"OPPOSITE");
		EvilAudioManager.Self.PlaySFX3D("3DSOUND","explosionSlimeM",transform,EvilAudioManager.LoopType.NoLoop);
	}
}
