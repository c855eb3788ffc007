using System;

/**
 * This blocks change the tags associated to the GameUnit managed by this graph
 */ 
[Serializable]
public class LEBTag : LEBlock {
	public LEBTag () : base() {	
	}
	
	public override void setup() {
		addProperty("Tag", LEBlockPropertyType.PTString);
	}

	public override bool onActivate() {
		// Needs a GameUnitConnector on the engine's object; the tag is added to that unit.
		parentState.parentGraph.myEngine.GetComponent<GameUnitConnector>().gameUnit.tag(getPropertyString("Tag"));		

		return false;
	}	

	public override string stringInfo() {
		return "Tag: "+getPropertyString("Tag");
	}
	
	public override void reset() {
	}
}
