/*
 * Logic block that charges the player a configured Amount of a global currency. It propagates
 * NoMoney when the balance is too low and Done after a successful payment.
 */
using System;
using UnityEngine;

[Serializable]
public class LEBPayCurrency : LEBlockGameUnitOwned {
	public LEBPayCurrency() : base() {}
	public override void setup() {
		addProperty("Currency", LEBlockPropertyType.PTString);
		addProperty("Amount", LEBlockPropertyType.PTInt);
		addSocket("NoMoney", LESocketType.Multiple);
		addSocket("Done", LESocketType.Multiple);
	}
	public override bool onActivate() {
		readGameUnitOwnerFromMessage();
		string cur = getPropertyString("Currency");
		int amount = getPropertyInt("Amount");
		// A Currency other than Salami or DogCoins matches no case, so nothing is charged and Done
		// still propagates.
		switch(cur) {
		case "Salami":
			// The test is strictly less than: a balance of 80 with Amount 80 pays and leaves 0,
			// while a balance of 50 with Amount 80 goes to NoMoney and stays at 50.
			if(PlayerController.globalSalami < amount) {
				propagate("NoMoney");
				return false;
			}
			PlayerController.globalSalami -= amount;
			EvilAudioManager.Self.PlaySFX("GLOBAL","cashSound",EvilAudioManager.LoopType.NoLoop);
			break;
		case "DogCoins":
			if(PlayerController.globalDogCoins < amount) {
				propagate("NoMoney");
				return false;
			}
			PlayerController.globalDogCoins -= amount;
			EvilAudioManager.Self.PlaySFX("GLOBAL","cashSound",EvilAudioManager.LoopType.NoLoop);
			break;
		}
		propagate("Done");
		return false;
	}
	public override string stringInfo() {
		return "Pay Currency";
	}
	public override void reset () {}
	public override string[] getPropertyOptions(string name) {
		// Supplies the fixed choices for the Currency property; every other property name gets
		// null.
		if(name == "Currency") {
			return new string[]{"Salami","DogCoins"};
		}
		return null;
	}
}
