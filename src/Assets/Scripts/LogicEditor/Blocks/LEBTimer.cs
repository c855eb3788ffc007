/*
 * Fires Propagate every Time seconds, either Loops times or without end when Loops is -1, then
 * deactivates its state. Each run restarts itself from the easing's completion callback. The next
 * wait is shortened by however much the previous one overran.
 */
using System;

[Serializable]
public class LEBTimer : LEBlock {
	public static int timerID = 0;
	
	// used to set a unique ID to the Easing
	public int myID;
	
	public int loopIndex;
	
	// used to calculate delay error
	private float timeCheck, sistematicError;

	public LEBTimer () : base() {
	}
	
	public override void setup() {
		addProperty("Time", LEBlockPropertyType.PTFloat);
		addProperty("Loops", LEBlockPropertyType.PTInt);
		addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
		
		myID = timerID++;
		loopIndex = 0;
	}
		
	public override bool onActivate() {
		startTimer();
		return false;
	}

	public void startTimer() {
		timeCheck = UnityEngine.Time.time;
		// With Loops 3, loopIndex goes 1, 2, 3 and the fourth call deactivates, so Propagate fires
		// three times. Loops 0 deactivates at once.
		if (getPropertyInt("Loops") != -1 && loopIndex >= getPropertyInt("Loops")) {
			parentState.deactivate();
			return;
		} else if (getPropertyInt("Loops") != -1) {
			loopIndex++;
		}
		
		Easing.easeFloat(0,1, getPropertyFloat("Time") - sistematicError, EasingType.Linear, "LEBTimer_"+myID, RenderTimerType.UnityUpdate).setOnEasingComplete(delegate(Easing es) {
			propagate("Propagate");

			// Example: Time 2 with completion after 2.05 s gives an error of 0.05, so the next
			// wait is 1.95.
			sistematicError = UnityEngine.Time.time - timeCheck - (getPropertyFloat("Time") - sistematicError) ;
			startTimer();
		});
	}
	
	public override string stringInfo() {
		return "T: "+getPropertyFloat("Time")+" L: "+getPropertyInt("Loops")+"("+loopIndex+")";
	}
	
	public override void reset() {
		EasingManager.removeEasingGroup("LEBTimer_"+myID);
		loopIndex = 0;
	}
}
