using System;

/**
 * This blocks provides a delay which last between a specified min and max value and is randomized at every activation
 */ 
[Serializable]
public class LEBRandomDelay : LEBlock {
	// used to set a unique ID to the Easing
	public int myID;
	public static int delayID = 0;
	[NonSerialized] private Easing easing;

	public LEBRandomDelay () : base() {
	}
	
	public override void setup() {
		addProperty("Min", LEBlockPropertyType.PTFloat);
		addProperty("Max", LEBlockPropertyType.PTFloat);
		addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	
	/**
	 * OnActivate: generate a random duration between Min and Max and starts a easin
	 */
	public override bool onActivate() {
		// A new duration between Min and Max is drawn on each activation. The eased 0-to-1 value
		// is unused; only completion matters.
		easing = Easing.easeFloat(0,1, UnityEngine.Random.Range(getPropertyFloat("Min"), getPropertyFloat("Max")), EasingType.Linear, "LEBRandomDelay", RenderTimerType.UnityUpdate).setOnEasingComplete(delegate(Easing es) {
			propagate("Propagate", true);
		});				
			
		return false;
	}

	public override string stringInfo() {
		return "RandomDelay: "+getPropertyFloat("Min") + "-" + getPropertyFloat("Max");
	}
	
	public override void reset() {
		// The easing is not serialized and stays null until the first activation, so a reset
		// before that does nothing.
		if (easing != null) {
			easing.clear();
		}
	}
}
