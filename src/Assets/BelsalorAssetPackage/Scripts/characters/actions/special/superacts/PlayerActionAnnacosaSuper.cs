/*
 * On start, shows a talk balloon, plays an explosion sound and spawns a shockwave ring sized to
 * radius. It then finds each character or pickable collider within radius whose root unit carries
 * an opposite-side tag, hits it once and attaches a timed magic damage-over-time script.
 * Everything happens in this one call, and the action finishes at its end. The description reads
 * the same radius, duration and per-tick values that the effect uses, so the text follows skill
 * power.
 */
using UnityEngine;

public class PlayerActionAnnacosaSuper : CharacterController.Action {
	protected override int actionManaCost {
		get {
			return 50;
		}
	}
	
	int duration = 5;
	float radius = 2.5f;
	
	/// <summary>
	/// Per-tick damage is rounded from skill power, so skillPower 40 gives RoundToInt(1+8) = 9.
	/// </summary>
	int dotDamagePerTick {
		get {
			return Mathf.RoundToInt(1f+controller.skillPower*0.2f);
		}
	}
	
	/// <summary>
	/// Fills placeholders [1] to [3] by wrapping each value in a hex colour tag and the closing [-]
	/// tag.
	/// </summary>
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","EC008C","]",radius.ToString("0.0"),"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",dotDamagePerTick,"[-]"));
		str = str.Replace("[3]",string.Concat("[","EC008C","]",duration,"[-]"));
		return str;
	}

	protected override void _startAction()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["ANNACOSA_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		EvilAudioManager.Self.PlaySFX3D("3DSOUND","explosionMagicL",controller.transform,EvilAudioManager.LoopType.NoLoop);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/DonutShockwaveMagic",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(radius);
		// The direct hit carries zero power, so the damage of this super comes from the dot
		// attached below.
		int powah = 0;
		// A target qualifies if it carries any one of these opposite-side tags.
		string[] tagstah = DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit,"OPPOSITE");
		// Results go into the shared GameOptions.detectedColliders buffer, and only its first
		// dotNr entries are valid for this call.
		int dotNr = Physics.OverlapSphereNonAlloc(controller.transform.position,radius,GameOptions.detectedColliders,1<<GameOptions.characterLayer|1<<GameOptions.pickableLayer,QueryTriggerInteraction.Collide);
		for(int i = 0; i < dotNr; i++)
		{
			// The DamageReceiver is looked up on the collider's root object, and colliders whose
			// root has none are skipped.
			DamageReceiver affectedCharacter = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<DamageReceiver>();
			if(affectedCharacter != null)
			{
				bool combatable = false;
				for(int j = 0; j < tagstah.Length; j++)
					if(affectedCharacter.gameUnit.isTagged(tagstah[j]))
					{
						combatable = true;
						break;
					}
				if(combatable)
				{
					DamageDealer.dealGenericDamage(affectedCharacter,powah,100,null,"magic",controller,DamageDealerTypes.AreaEffect,
						DamageDealer.HitFlags.CannotBeDodged|DamageDealer.HitFlags.CanDamageStunned);
					CustomTimedDotScript dot = affectedCharacter.characterController.addPerkScript("CustomTimedDot",controller) as CustomTimedDotScript;
					// Runs for duration+0.1, that is 5.1 s, with a 1 s value, using the per-tick
					// damage as read at this moment.
					dot.setCustomDotValues(dotDamagePerTick,"magic",duration+0.1f,GenericTickingScript.TickApplicationMode.Absolute,1f,0);
				}
			}
		}
		
		// All effects were applied above, so the flags are cleared and the action finishes
		// immediately.
		animStateBusy = false;
		actionIsActive = false;
		finishAction(true);
	}
}
