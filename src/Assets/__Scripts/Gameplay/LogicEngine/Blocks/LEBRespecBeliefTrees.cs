/*
 * Logic block that resets belief trees and points in the profile save, optionally charging the
 * respec cost in salami first.
 */
using System;
using UnityEngine;

[Serializable]
public class LEBRespecBeliefTrees : LEBlockGameUnitOwned {
	public LEBRespecBeliefTrees() : base() {}
	public override void setup() {
		addProperty("Pay", LEBlockPropertyType.PTBool);
		addSocket("NoMoney", LESocketType.Multiple);
		addSocket("Done", LESocketType.Multiple);
	}
	public override bool onActivate() {
		readGameUnitOwnerFromMessage();
		// With Pay off the reset is free; with Pay on, a balance below the cost propagates NoMoney
		// and skips the reset entirely.
		if(getPropertyBool("Pay")) {
			int cost = BeliefTreeManager.getRespecCost();
			if(PlayerController.globalSalami < cost) {
				propagate("NoMoney");
				return false;
			}
			PlayerController.globalSalami -= cost;
			EvilAudioManager.Self.PlaySFX("GLOBAL","cashSound",EvilAudioManager.LoopType.NoLoop);
		}
		
		TorletraProfileSavegame.resetBeliefsAndPoints();
		propagate("Done");
		return false;
	}
	public override string stringInfo() {
		return "Reset Belief Trees";
	}
	public override void reset () {}
}
