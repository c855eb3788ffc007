/*
 * Fires one Propagate_ output per activation, cycling 0, 1, ... EndSlot-1 and back to 0. Changing
 * EndSlot adds or removes outputs so that their count matches it.
 */
using System;
using System.Collections.Generic;


/**
 * This block propagate to all connected sockets in sequence
 */ 
[Serializable]
public class LEBSequencer : LEBlock {
	public int pos;
	
	public int numSlots = 3;
	
	public LEBSequencer () : base() {	
		
	}
	
	public override void setup() {
		addProperty("EndSlot", LEBlockPropertyType.PTInt, numSlots);
	}
	
	public override void init() {
		refreshSockets();
	}
	
	/**
	 * Refresh exit slots
	 */
	private void refreshSockets() {
		numSlots = getPropertyInt("EndSlot");
		
		List<LESocket> toRemove = new List<LESocket>();
		// Here sockets holds only Propagate_ outputs, so Count is the current slot count. Lowering
		// EndSlot from 5 to 3 removes slots 3 and 4 and disconnects their links.
		for (int i = numSlots; i<sockets.Count; i++) {
			toRemove.Add(sockets["Propagate_"+i]);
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
	 * OnActivate: propagate to next exit
	 */
	public override bool onActivate() {
		propagate("Propagate_" + pos);
		pos++;
		// Wraps on either bound; with 3 slots, pos goes 0, 1, 2, then back to 0.
		if (pos == numSlots || pos == getPropertyInt("EndSlot")) {
			pos = 0;
		}
		
		return false;
	}
	
	public override string stringInfo() {
		return "Sequencer: "+pos + "/" + getPropertyInt("EndSlot");
	}
	
	public override void reset() {
		pos = 0;
	}
	
	public override void onPropertyValueChange(string name) {
		if (name == "EndSlot") {
			refreshSockets();
		}
	}
}
