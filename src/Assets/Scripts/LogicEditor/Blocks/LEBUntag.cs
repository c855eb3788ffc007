using System;

/**
 * This blocks change the tags associated to the GameUnit managed by this graph
 */ 
[Serializable]
public class LEBUntag : LEBlock {
	public LEBUntag () : base() {	
	}
	
	public override void setup() {
		addProperty("Tag", LEBlockPropertyType.PTString);
	}

	public override bool onActivate() {
		// Needs a GameUnitConnector on the engine's object; the tag is removed from that unit.
		parentState.parentGraph.myEngine.GetComponent<GameUnitConnector>().gameUnit.untag(getPropertyString("Tag"));		

		return false;
	}	

	public override string stringInfo() {
		return "Unag: "+getPropertyString("Tag");
	}
	
	public override void reset() {
	}
}
