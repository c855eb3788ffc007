/*
 * Speed super that applies a flascioSuper perk, which adds dodge chance and replaces movement
 * speed for perkDuration seconds. While the action stays active, it drops an electric floating
 * bullet at the fire point about every bulletDropGap seconds. The action ends when that perk is
 * removed. resetActionByPerk, subscribed to the unit's onPerkRemoved, then clears the active flag,
 * hides the aura and unsubscribes itself. _resetAction removes the perk by name.
 */
using UnityEngine;

public class PlayerActionFlascioSuper : CharacterController.Action {
	
	protected override int actionManaCost {
		get {
			return 50;
		}
	}
	
	float lastBulletDropTime;
	float bulletDropGap = 0.04f;
	int bulletDamage {
		get {
			// bulletDropGap is also used as a damage factor, so skillPower 100 gives
			// 1+RoundToInt(2) = 3 per bullet.
			return 1+Mathf.RoundToInt(controller.skillPower*bulletDropGap*0.5f);
		}
	}
	int perkDuration = 6;
	int superMoveSpeed = 750;
	int superDodgeChance = 100;
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		// Speed is shown divided by 100, so 750 reads as 7.5.
		str = str.Replace("[1]",string.Concat("[","EC008C","]",(superMoveSpeed/100f).ToString("0.0"),"[-]"));
		str = str.Replace("[2]",string.Concat("[","EC008C","]",perkDuration,"[-]"));
		str = str.Replace("[3]",string.Concat("[","FFB400","]",bulletDamage,"[-]"));
		str = str.Replace("[4]",string.Concat("[","EC008C","]",superDodgeChance,"[-]"));
		return str;
	}
	
	protected override void _startAction() {
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["FLASCIO_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/ExplosionShockwaveAir",controller.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(90,0,UnityEngine.Random.Range(0,360)),null).GetComponent<ExplosionAreaTween>().setRadius(1f);
		animStateBusy = false;
		// Subscribes only when the perk is not present yet, so a recast during the effect adds no
		// second handler.
		if(!controller.connector.gameUnit.hasPerk("flascioSuper"))
		{
			controller.connector.gameUnit.rpgUnit.onPerkRemoved+=resetActionByPerk;
		}
		// On a recast the duration and stat overrides are set again on the returned perk.
		Perk newperk = controller.applyPerk("flascioSuper",controller,false);
		newperk.perkDuration = perkDuration;
		newperk.hijackStatFloatValue(StatType.add,"StatsTier0.dodgeChance",superDodgeChance,false);
		newperk.hijackStatFloatValue(StatType.replace,"StatsTier0.movementSpeed",superMoveSpeed,false);
		lastBulletDropTime = EvilTimer.time(0);
		controller.characterPrefab.yellowSpikedAura.SetActive(true);
		finishAction(true);
	}
	
	protected override void _handleAction()
	{
		// The check is time-based with at most one bullet per frame, so at most 25 bullets drop
		// per second and fewer at low frame rates.
		if(EvilTimer.time(0) > lastBulletDropTime + bulletDropGap)
		{
			// Each bullet takes bulletDamage at drop time and targets only opposite-side tags.
			DroppedBulletBehaviour scrp = DroppedBulletBehaviour.create("ElectricFloatingBullet",controller,controller.characterPrefab.bulletFirePoint.position,bulletDamage,0,string.Empty,
				DamageDealer.friendOrFoeTagTranslator(controller.connector.gameUnit,"OPPOSITE"),180f);
			FrameUvSlider fsl = scrp.GetComponent<FrameUvSlider>();
			// Each bullet gets a random start frame.
			fsl.startingfFrame = UnityEngine.Random.Range(0,fsl.numberOfFrames);
			lastBulletDropTime = EvilTimer.time(0);
		}
	}
	
	protected override void _resetAction()
	{
		controller.removePerk("flascioSuper",controller,false);
	}
	void resetActionByPerk(string perkName)
	{
		// onPerkRemoved reports every perk, so the others are ignored.
		if(perkName != "flascioSuper")
			return;
		actionIsActive = false;
		controller.characterPrefab.yellowSpikedAura.SetActive(false);
		controller.connector.gameUnit.rpgUnit.onPerkRemoved-=resetActionByPerk;
	}
}
