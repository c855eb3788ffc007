using System;
using System.Collections.Generic;
using UnityEngine;


/**
 * This blocks picks one of its outputs at random when its input is triggered and then fires it
 */ 
[Serializable]
public class LEBRandom : LEBlock {
	[NonSerialized] public int pos;
	public int numSlots = 3;

	public LEBRandom () : base() {
	}

	public override void setup() {
		addProperty("Count", LEBlockPropertyType.PTInt, numSlots);
	}
	
	public override void init() {
		refreshSockets();
	}
	
	/**
	 * Refresh exit slots
	 */
	private void refreshSockets() {
		// Output names run from Propagate_0 to Propagate_(Count-1); with Count 3 that is
		// Propagate_0, Propagate_1 and Propagate_2.
		numSlots = getPropertyInt("Count");
		
		List<LESocket> toRemove = new List<LESocket>();
		// Surplus sockets are collected first and removed afterwards, because removing them inside
		// this loop would shrink sockets.Count and end the loop early.
		for (int i = numSlots; i<sockets.Count; i++) {
			if (sockets.ContainsKey("Propagate_"+i)) {
				toRemove.Add(sockets["Propagate_"+i]);
			}
		}
		foreach (LESocket s in toRemove) {
			s.disconnect();
			sockets.Remove(s.name);
		}
		
		// add missing sockets
		for (int i = sockets.Count; i<numSlots; i++) {
			addSocket("Propagate_"+i, LESocketType.Multiple, null, LESocketMode.Out);
		}
	}
	
	/**
	 * OnActivate: propagate and increase pos
	 */
	public override bool onActivate() {
		// The int overload of Range excludes its maximum, so pos runs from 0 to Count-1 and always
		// names an existing output.
		pos = UnityEngine.Random.Range(0, getPropertyInt("Count"));

		propagate("Propagate_" + pos);
		
		return false;
	}
	
	
	public override string stringInfo() {
		// Shows the last pick against the highest index, for example "Random: 1/2" when Count is
		// 3.
		return "Random: "+pos + "/" + (getPropertyInt("Count") - 1);
	}
	
	public override void reset() {
		pos = 0;
	}
	
	public override void onPropertyValueChange(string name) {
		if (name == "Count") {
			refreshSockets();
		}
	}
	
	public override string getDescription() {
		return "When actived enables a random exit";
	}
}
