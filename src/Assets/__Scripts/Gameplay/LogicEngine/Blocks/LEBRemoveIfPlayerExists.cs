/*
 * Logic block that removes its own game unit when any playing player's controller has the
 * configured character name; otherwise it propagates Continue.
 */
using System;

[Serializable]
public class LEBRemoveIfPlayerExists : LEBlock {
	public LEBRemoveIfPlayerExists() : base() {}
	public override void setup() {
		addProperty("Name",LEBlockPropertyType.PTString);
		addSocket("Continue",LESocketType.Multiple);
	}
	public override bool onActivate() {
		string charName = getPropertyString("Name");
		foreach(GamePlayManager.PlayerEntity playerEntity in GamePlayManager.Self.playingPlayers) {
			if(playerEntity.playerController.name == charName) {
				// The removed unit is the one linked through the GameUnitConnector on this graph's
				// engine object; the loop stops at the first match and nothing propagates.
				SceneManager.Self.RemoveGameUnit(parentState.parentGraph.myEngine.gameObject.GetComponent<GameUnitConnector>().gameUnit);
				return false;
			}
		}
		propagate("Continue",true);
		return false;
	}
	public override string stringInfo() {
		return "Check Player Chars";
	}
	public override void reset () {}
	public override string[] getPropertyOptions(string name) {
		// Fixed list of character names offered for the Name property; every other property name
		// gets null.
		if(name == "Name") {
			return new string[]{"Evilino","Culocane","Bana","Yogurt","Flascio","Pesceman","Mariangiongiangela","Sio","NonnoLaser","Daw","Bones","Cook","Kogeema"};
		}
		return null;
	}
}
