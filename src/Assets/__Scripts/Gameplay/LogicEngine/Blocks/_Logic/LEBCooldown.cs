/*
 * Logic block that lets activations through at most once per CooldownTimer seconds, measured on
 * timer zero. It propagates only when the interval has passed and returns true otherwise.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBCooldown : LEBlock {
	[NonSerialized]
	bool go;
	bool _init;
	float timer;
	
	public LEBCooldown() : base() {}
	
	public override void setup() {
		addSocket("Propagate",LESocketType.Multiple);
		addProperty("CooldownTimer",LEBlockPropertyType.PTFloat);
		
	}
	
	public override bool onActivate() {
		if(!_init) {
			_init = true;
			// Backdating by the cooldown plus one second lets the first activation pass. Example:
			// cooldown 2 at time 10 sets 7, and 10-7=3 passes; a call at 11 fails and one at 12
			// passes.
			timer = EvilTimer.timers[0].time - getPropertyFloat("CooldownTimer") - 1f;
		}
		if((EvilTimer.timers[0].time - timer) >= getPropertyFloat("CooldownTimer")) {
			propagate("Propagate");
			timer = EvilTimer.timers[0].time;
			return false;
		}
		return true;
	}
	
	public override string stringInfo() {
		return "Cooldown: " + getPropertyFloat("CooldownTimer");
	}
	public override void reset () {}
}
