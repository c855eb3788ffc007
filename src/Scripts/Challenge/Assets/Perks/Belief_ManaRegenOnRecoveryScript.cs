/// <summary>
/// On each recovery from stun, applies a 6-second perk whose per-minute mana regen restores 10
/// percent of max mana over that time.
/// </summary>
public class Belief_ManaRegenOnRecoveryScript : PerkScript {

	private float manaPercentage = 0.1f;
	private float duration = 6f;

	void Start () {
		playerController.onUnstunned += manaRegenOnRecovery;
	}

	void manaRegenOnRecovery () {
		Perk perk = characterController.applyPerk("onRecoveryManaRegen_belief", characterController, false);
		// For max mana 60, the rate is 60*0.1*60/6 = 60 per minute, which gives 6 mana over 6
		// seconds.
		perk.hijackStatFloatValue(StatType.add, "StatsTier0.manaRegenPerMinute", characterController.maxManaPoints * manaPercentage * 60f / duration, false);
		perk.perkDuration = duration;
	}

	void OnDestroy () {
		playerController.onUnstunned -= manaRegenOnRecovery;
	}

}
