using System;

/**
 * This block resets its graph and optionally restarts it from the init state
 */ 
[Serializable]
public class LEBResetGraph : LEBlock {
	// used to set a unique ID to the Easing
	public int myID;
	public static int delayID = 0;

	public LEBResetGraph () : base() {
	}
	
	public override void setup() {
		addProperty("CallInitState", LEBlockPropertyType.PTBool);
	}
	
	
	public override bool onActivate() {
		// The reset runs before the restart so that "InitState" starts from the reset graph.
		parentState.parentGraph.reset();

		if (getPropertyBool("CallInitState")) {
			parentState.parentGraph.myEngine.startEngine("InitState");
		}
		
		return false;
	}	

	public override string stringInfo() {
		return "ResetGraph";
	}
	
	public override void reset() {
	}

}
