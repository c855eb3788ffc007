/*
 * Keeps a current slot and, on activation, fires only that slot's Propagate_ output. A signal on
 * the next input moves to the following slot, wrapping at Count. Activating and stepping are
 * separate, so repeated activations without a next signal fire the same output again.
 */
using System;
using System.Collections.Generic;

/**
 * This sequencer is stepped by a messagge sent to its "next" input
 */ 
[Serializable]
public class LEBSequencerExt : LEBlock {
	[NonSerialized] public int pos;
	
	public int numSlots = 3;
	
	public LEBSequencerExt () : base() {	
	}
	
	public override void setup() {
		addSocket("next", LESocketType.Multiple, null, LESocketMode.In);
		addProperty("Count", LEBlockPropertyType.PTInt, numSlots);
	}
	
	public override void init() {
		refreshSockets();
	}
	
	/**
	 * Refresh exit slots
	 */
	private void refreshSockets() {
		numSlots = getPropertyInt("Count");
		
		List<LESocket> toRemove = new List<LESocket>();
		// Count-1 leaves out the next input socket, which is also stored in sockets.
		for (int i = numSlots; i<sockets.Count-1; i++) {
			toRemove.Add(sockets["Propagate_"+i]);
		}
		foreach (LESocket s in toRemove) {
			s.disconnect();
			sockets.Remove(s.name);
		}
		
		// add missing sockets
		for (int i = sockets.Count-1; i<numSlots; i++) {
			addSocket("Propagate_"+i, LESocketType.Multiple, null, LESocketMode.Out);
		}
	}
	
	/**
	 * OnActivate: propagate the current slot
	 */
	public override bool onActivate() {
		propagate("Propagate_" + pos);
		return false;
	}
	
	
	/**
	 * onInputSocket: increment slot number
	 */
	public override void onInputSocket(string name, object value) {	
		// Any input socket steps the slot, because name is not checked; with Count 3, pos runs 0,
		// 1, 2, 0.
		pos++;
		if (pos == numSlots) {
			pos = 0;
		}
	}
	
	public override string stringInfo() {
		return "SequencerExt: "+pos + "/" + (getPropertyInt("Count") - 1);
	}
	
	public override void reset() {
		pos = 0;
	}
	
	public override void onPropertyValueChange(string name) {
		if (name == "Count") {
			refreshSockets();
		}
	}
}
