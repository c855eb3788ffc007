/*
 * Logic block that propagates on the socket named after the running gameplay's type: Campaign,
 * Challenge or Arena.
 */
using System;

[Serializable]
public class LEBGetGameplayMode : LEBlock {
	public LEBGetGameplayMode() : base() {}
	public override void setup() {
		addSocket("Campaign",LESocketType.Multiple);
		addSocket("Challenge",LESocketType.Multiple);
		addSocket("Arena",LESocketType.Multiple);
	}
	public override bool onActivate() {
		// Types are tested in this order; if the gameplay is none of the three, nothing
		// propagates.
		if(GamePlayManager.Self.getGameplay() is CampaignGameplay) {
			propagate("Campaign");
		} else if(GamePlayManager.Self.getGameplay() is ChallengeGameplay) {
			propagate("Challenge");
		} else if(GamePlayManager.Self.getGameplay() is ArenaGameplay) {
			propagate("Arena");
		}
		return false;
	}
	public override string stringInfo() {
		return "Get Gameplay Mode";
	}
	public override void reset () {}
}
