/*
 * Healing zone super that works when the animation activates. It spawns a slime shockwave and
 * heals same-side units within 2 units through negative true damage. It then drops a candy zone
 * that heals same-side units by healTick for skillTime seconds, set up from the same values that
 * the description prints.
 */
using UnityEngine;

public class PlayerActionGiancosoSuper : CharacterActionAnimated {
	protected override int actionManaCost {
		get {
			return 50;
		}
	}
	float radius = 2;
	/// <summary>
	/// skillPower 50 gives 5 per tick and 25 for the burst.
	/// </summary>
	int healTick {
		get {
			return Mathf.RoundToInt(controller.skillPower * 0.1f);
		}
	}
	int explosionHeal {
		get {
			return healTick*5;
		}
	}
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","EC008C","]",radius.ToString("0.0"),"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",explosionHeal,"[-]"));
		str = str.Replace("[3]",string.Concat("[","EC008C","]",skillTime.ToString("0"),"[-]"));
		str = str.Replace("[4]",string.Concat("[","FFB400","]",healTick,"[-]"));
		return str;
	}
	
	float skillTime = 16;

	protected override void _animatedActionActivation()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["GIANCOSO_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		EvilAudioManager.Self.PlaySFX3D("3DSOUND","explosionSlimeL",controller.transform,EvilAudioManager.LoopType.NoLoop);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveSlime",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(radius);
		// A negative amount with the SAME tag set turns the sphere hit into a heal for allies.
		DamageDealer.dealGenericSphereDamage(controller,controller.transform.position,2f,
			"SAME",true,-explosionHeal,0,null,"true",
			DamageDealer.HitFlags.CannotBeDodged|DamageDealer.HitFlags.CanDamageStunned);
		GameObject trapObject = SceneManager.Self.AddGamePrefab("StaticObjects/CombatPrefabs/CandyZone",controller.transform.position+new Vector3(0,3,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).gameObject;
		// The object is recycled at 18 s, after the fade that ends at 16.5 s.
		trapObject.GetComponent<EffectRecycler>().setRecycleTime(skillTime+2,false);
		DecalAutoRemover removerScript = trapObject.GetComponent<DecalAutoRemover>();
		removerScript.setRadius(radius);
		removerScript.setFadeTimes(skillTime, skillTime+0.5f);
		AreaTrap trapScript = trapObject.GetComponent<AreaTrap>();
		trapScript.setTrapTrueDealer(controller);
		// -healTick makes each trap hit a heal.
		trapScript.overrideTrapValues(1f,0,-healTick,0,null,"true");
		// The zone affects only the caster's side.
		trapScript.hittableTags = DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit,"SAME");
		animStateBusy = false;
		actionIsActive = false;
	}
}
