/*
 * Defensive super that gives the caster an absorbing shield perk whose rainbowAbsorption stat is
 * replaced by selfAbsorb. It then gives each same-side character within 8 units, other than the
 * caster, a shield perk that adds otherArmor to rainbowArmor. Both perks last duration seconds,
 * which grows with skill power. The action finishes in the same call.
 */
using UnityEngine;

public class PlayerActionCulocaneSuper : CharacterController.Action {
	protected override int actionManaCost {
		get {
			return 30;
		}
	}
	
	/// <summary>
	/// With skillPower 100, selfAbsorb is 55, otherArmor is 170 and duration is 1.5 s.
	/// </summary>
	int selfAbsorb {
		get {
			return Mathf.RoundToInt(50+controller.skillPower*0.05f);
		}
	}
	int otherArmor {
		get {
			return Mathf.RoundToInt(150+controller.skillPower*0.2f);
		}
	}
	float duration {
		get {
			return 1+controller.skillPower*0.005f;
		}
	}
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","FFB400","]",duration.ToString("0.0"),"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",selfAbsorb,"[-]"));
		str = str.Replace("[3]",string.Concat("[","FFB400","]",otherArmor,"[-]"));
		return str;
	}

	protected override void _startAction()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["CULOCANE_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		// perkDuration and the stat override are set on the returned perk right after it is
		// applied.
		Perk appliedperkAbsorb = controller.applyPerk("absorbingShield",controller,false);
		appliedperkAbsorb.perkDuration = duration;
		// With replace, the absorption stat becomes selfAbsorb instead of being added to.
		appliedperkAbsorb.hijackStatFloatValue(StatType.replace,"StatsTier0.rainbowAbsorption",selfAbsorb,false);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(2f);
		EvilAudioManager.Self.PlaySFX3D("3DSOUND","explosionIceS",controller.transform,EvilAudioManager.LoopType.NoLoop);
		float radius = 8f;
		string[] friendtags = DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit,"SAME");
		// Only the character layer is queried, and results go into the shared collider buffer.
		int pointsNr = Physics.OverlapSphereNonAlloc(controller.transform.position,radius,GameOptions.detectedColliders,1<<GameOptions.characterLayer,QueryTriggerInteraction.Collide);
		for(int i = 0; i < pointsNr; i++) {
			DamageReceiver affectedCharacter = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform).GetComponent<DamageReceiver>();
			// The caster is skipped here because it already received the absorbing shield above.
			if(affectedCharacter != null && affectedCharacter.characterController != controller)
			{
				bool combatable = false;
				for(int j = 0; j < friendtags.Length; j++)
					if(affectedCharacter.gameUnit.isTagged(friendtags[j]))
					{
						combatable = true;
						break;
					}
				if(combatable) {
					Perk perkArmor = affectedCharacter.characterController.applyPerk("shield",controller,false);
					perkArmor.perkDuration = duration;
					// With add, otherArmor is stacked onto the ally's armor stat for the perk's
					// duration.
					perkArmor.hijackStatFloatValue(StatType.add,"StatsTier0.rainbowArmor",otherArmor,false);
				}
			}
		}
		
		animStateBusy = false;
		actionIsActive = false;
		finishAction(true);
	}
}
