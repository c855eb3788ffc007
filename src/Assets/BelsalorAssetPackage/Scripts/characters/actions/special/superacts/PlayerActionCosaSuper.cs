/*
 * Releases an air shockwave in one call: a talk balloon, a sound, a visual ring sized to radius,
 * then a single physical sphere hit of damage on opposite-side units within radius, after which
 * the action finishes.
 */
using UnityEngine;

public class PlayerActionCosaSuper : CharacterController.Action {
	protected override int actionManaCost {
		get {
			return 50;
		}
	}
	
	int stunPower;
	float radius = 3.5f;
	/// <summary>
	/// Damage scales with skill power, so skillPower 40 gives 1+RoundToInt(28) = 29.
	/// </summary>
	int damage {
		get {
			return 1+Mathf.RoundToInt(controller.skillPower*0.7f);
		}
	}
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","EC008C","]",radius.ToString("0.0"),"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",damage,"[-]"));
		return str;
	}

	protected override void _startAction()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["COSA_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		EvilAudioManager.Self.PlaySFX3D("3DSOUND","explosionAirL",controller.transform,EvilAudioManager.LoopType.NoLoop);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(radius);
		// The hit ignores dodge and can land on stunned targets.
		DamageDealer.dealGenericSphereDamage(controller,controller.transform.position,radius,
			"OPPOSITE",false,damage,stunPower,null,"physical",
			DamageDealer.HitFlags.CannotBeDodged|DamageDealer.HitFlags.CanDamageStunned);
		
		animStateBusy = false;
		actionIsActive = false;
		finishAction(true);
	}
}
