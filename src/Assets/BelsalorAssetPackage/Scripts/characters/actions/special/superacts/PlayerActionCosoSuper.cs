/*
 * Fire super that works when the animation activates. It spawns a fire shockwave, deals one fire
 * burst to opposite-side units around the caster, then drops a burning zone. The zone's recycler,
 * fade and trap components are each configured from the same radius, skillTime and damageTick
 * values that the description prints, and it applies damageTick fire damage with a jellySlow
 * effect.
 */
using UnityEngine;

public class PlayerActionCosoSuper : CharacterActionAnimated {
	
	protected override int actionManaCost {
		get {
			return 50;
		}
	}
	float radius = 2.5f;
	/// <summary>
	/// With skillPower 100 this gives RoundToInt(12) = 12 per tick and an explosionDamage of 60,
	/// and with skillPower 4 or less it rounds to 0.
	/// </summary>
	int damageTick {
		get {
			return Mathf.RoundToInt(controller.skillPower * 0.12f);
		}
	}
	int explosionDamage {
		get {
			return damageTick*5;
		}
	}
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","EC008C","]",radius.ToString("0.0"),"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",explosionDamage,"[-]"));
		// skillTime is printed without decimals, so 12 shows as 12.
		str = str.Replace("[3]",string.Concat("[","EC008C","]",skillTime.ToString("0"),"[-]"));
		str = str.Replace("[4]",string.Concat("[","FFB400","]",damageTick,"[-]"));
		return str;
	}
	
	float skillTime = 12;

	protected override void _animatedActionActivation()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["COSO_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		EvilAudioManager.Self.PlaySFX3D("3DSOUND","explosionFireL",controller.transform,EvilAudioManager.LoopType.NoLoop);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveFire",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(radius);
		// The burst hits opposite-side units within 2 units of the caster and ignores dodge.
		DamageDealer.dealGenericSphereDamage(controller,controller.transform.position,2f,
			"OPPOSITE",true,explosionDamage,0,null,"fire",
			DamageDealer.HitFlags.CannotBeDodged|DamageDealer.HitFlags.CanDamageStunned);
		// The zone prefab is placed 3 units above the caster.
		GameObject trapObject = SceneManager.Self.AddGamePrefab("StaticObjects/CombatPrefabs/BaconZone",controller.transform.position+new Vector3(0,3,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).gameObject;
		// The object is recycled at skillTime+2 = 14 s, after the fade set below has ended at 12.5
		// s.
		trapObject.GetComponent<EffectRecycler>().setRecycleTime(skillTime+2,false);
		DecalAutoRemover removerScript = trapObject.GetComponent<DecalAutoRemover>();
		removerScript.setRadius(radius);
		removerScript.setFadeTimes(skillTime, skillTime+0.5f);
		AreaTrap trapScript = trapObject.GetComponent<AreaTrap>();
		// The trap is tied to the caster's controller before its values and targets are set.
		trapScript.setTrapTrueDealer(controller);
		// Passes damageTick as the trap's damage, along with the jellySlow name and the fire type.
		trapScript.overrideTrapValues(1f,0,damageTick,0,"jellySlow","fire");
		// Only units with opposite-side tags are affected by the zone.
		trapScript.hittableTags = DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit,"OPPOSITE");
		animStateBusy = false;
		actionIsActive = false;
	}
}
