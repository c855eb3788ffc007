/*
 * Logic block that, once activated, checks on every Unity update whether the configured Key was
 * pressed and propagates onPression when it sees a press.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBKeyPressed : LEBlock {
	/// <summary>
	/// Holds the current one-second polling easing so checkKey can clear it when a press is seen.
	/// </summary>
	[NonSerialized]
	Easing e;
	
	public LEBKeyPressed() : base() {}
	public override void setup() {
		addProperty("Key",LEBlockPropertyType.PTString);
		addSocket("onPression",LESocketType.Multiple);
	}
	public override bool onActivate() {
		wait();
		return false;
	}
	
	void wait() {
		e = Easing.easeFloat(0f,1f,1f,EasingType.Linear,RenderTimerType.UnityUpdate)
			.setOnEasingProgressFloat( (Easing es,float val)=>{
				checkKey();
			})
			.setOnEasingComplete( (Easing es)=>{
				checkKey();
				
				// Restarts the cycle; this runs even when the checkKey call just above found a
				// press, so polling goes on after that press.
				wait();
			});
	}
	
	void checkKey() {
		if(Input.GetKeyDown(getPropertyString("Key"))) {
			e.clear();
			propagate("onPression");
		}
	}
	
	public override string stringInfo() {
		return "KeyPressed: " + getPropertyString("Key");
	}
	public override void reset () {}
}
