/*
 * Logic block that counts activations. It propagates LimitNotReached for the first Charges of them
 * and LimitReached on the next, then starts over.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBNTimes : LEBlock {
	int activations;
	float timer;
	
	public LEBNTimes() : base() {}
	
	public override void setup() {
		addSocket("LimitReached",LESocketType.Multiple);
		addSocket("LimitNotReached",LESocketType.Multiple);
		addProperty("Charges",LEBlockPropertyType.PTInt);
	}
	
	public override bool onActivate() {
		activations++;
		// Example: Charges 2 gives NotReached, NotReached, Reached, and the count goes back to 0.
		if(activations > getPropertyInt("Charges")) {
			propagate("LimitReached");
			activations = 0;
			return true;
		}
		else {
			propagate("LimitNotReached");
			return false;
		}
	}
	
	public override string stringInfo() {
		return "NTimes: " + getPropertyInt("Charges");
	}
	public override void reset () {}
}
