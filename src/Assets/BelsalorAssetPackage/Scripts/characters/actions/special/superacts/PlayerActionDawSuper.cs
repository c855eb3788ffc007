/*
 * Summons two allied helper NPCs near the caster, a judge and a doctor, with stats set from the
 * caster's skill power. Each one is kept in a field. While a field is set, a later cast hits that
 * helper with negative damage instead of spawning a new one. spawnHelper drops the unit through
 * the loot system and places it at a random offset. It then marks the unit as same-side and owned
 * by the caster, overwrites its stat defaults and recalculates its perks.
 */
using UnityEngine;

public class PlayerActionDawSuper : CharacterActionAnimated {
	
	protected override int actionManaCost {
		get {
			return 50;
		}
	}
	
	/// <summary>
	/// With skillPower 50 the helpers get life 150, enemyPower 50, dodge 5 and accuracy 10.
	/// </summary>
	int npcLife {
		get {
			return controller.skillPower*3;
		}
	}
	int npcEnemyPower {
		get {
			return controller.skillPower;
		}
	}
	int npcDodge {
		get {
			return Mathf.RoundToInt(controller.skillPower*0.1f);
		}
	}
	int npcAccuracy {
		get {
			return Mathf.RoundToInt(controller.skillPower*0.2f);
		}
	}
	
	public override string getComputedDescription()
	{
		string str = base.getComputedDescription();
		str = str.Replace("[1]",string.Concat("[","FFB400","]",npcLife,"[-]"));
		str = str.Replace("[2]",string.Concat("[","FFB400","]",npcEnemyPower,"[-]"));
		return str;
	}
	
	GameUnitConnector judge;
	GameUnitConnector doctor;

	protected override void _animatedActionActivation()
	{
		playerController.myTalkBalloon = TalkBalloonBehaviour.create(CatalogManager.Self["DAW_SUPER"],playerController.characterPrefab.flyingNumbers,playerController,2f);
		// A helper is spawned only when none is stored yet, and otherwise the stored one is
		// restored.
		if(judge == null) {
			judge = spawnHelper("DawGiudiceAmico1");
		}
		else {
			// Negative true damage of maxHP+1 (for example -151 with maxHP 150) undoes any damage
			// the existing judge has taken.
			DamageDealer.dealGenericDamage(judge.GetComponent<DamageReceiver>(),-(judge["StatsTier0"]["maxHP"].asInt+1),0,
				null,"true",controller,DamageDealerTypes.Logic,DamageDealer.HitFlags.CannotBeDodged|DamageDealer.HitFlags.CanDamageStunned);
		}
		if(doctor == null) {
			doctor = spawnHelper("DawDottoreAmico1");
		}
		else {
			// Same restore for the stored doctor.
			DamageDealer.dealGenericDamage(doctor.GetComponent<DamageReceiver>(),-(doctor["StatsTier0"]["maxHP"].asInt+1),0,
				null,"true",controller,DamageDealerTypes.Logic,DamageDealer.HitFlags.CannotBeDodged|DamageDealer.HitFlags.CanDamageStunned);
		}
		animStateBusy = false;
		actionIsActive = false;
	}
	GameUnitConnector spawnHelper(string helperName)
	{
		// Takes the first unit of the loot roll, so the named loot entry must yield at least one
		// unit.
		GameUnit helper = LootSystem.rollAndDropLoot(helperName,controller.transform.position,controller,BelsalorGameplay.Self.activeLevel.levelConfiguration.signatureTagset,1,-1)[0];
		Vector2 offset = UtilityMethods.getPointInsideThorus2D(0.3f,1.5f);
		// The 2D offset is applied on x and z, which keeps the caster's height.
		helper.gameObject.transform.position = controller.transform.position+new Vector3(offset.x,0,offset.y);
		SceneManager.Self.AddGamePrefab("StaticObjects/Effects/azureSpawnblast",helper.gameObject.transform.position,Quaternion.identity,null);
		// Tags the helper with the caster's side, so friend-or-foe checks treat it as an ally.
		DamageDealer.friendOrFoeTagSet(controller.connector.gameUnit,helper,"SAME",null);
		helper.gameObject.GetComponent<CharacterPrefab>().owner = controller;
		helper.rpgUnit.objectStats["Fixed"]["aggroResetTime"].asFloat = 3f;
		helper.rpgUnit.objectStats["StatsTier0"]["enemyPower"].asFloat = npcEnemyPower;
		helper.rpgUnit.objectStats["StatsTier0"]["maxHP"].asFloat = npcLife;
		helper.rpgUnit.objectStats["StatsTier0"]["dodgeChance"].asFloat = npcDodge;
		helper.rpgUnit.objectStats["StatsTier0"]["accuracy"].asFloat = npcAccuracy;
		// The values are written first and flagged afterwards, and recalcPerks runs last so it
		// sees all five overrides.
		helper.rpgUnit.objectStats["Fixed"]["aggroResetTime"].overwriteDefault = true;
		helper.rpgUnit.objectStats["StatsTier0"]["enemyPower"].overwriteDefault = true;
		helper.rpgUnit.objectStats["StatsTier0"]["maxHP"].overwriteDefault = true;
		helper.rpgUnit.objectStats["StatsTier0"]["dodgeChance"].overwriteDefault = true;
		helper.rpgUnit.objectStats["StatsTier0"]["accuracy"].overwriteDefault = true;
		helper.rpgUnit.recalcPerks(true);
		return helper.gameObject.GetComponent<GameUnitConnector>();
	}
}
