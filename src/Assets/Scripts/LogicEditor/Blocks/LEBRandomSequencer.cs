/*
 * Fires each numbered output once per cycle in a random order, then fires EndSocket and starts a
 * new cycle. A fresh shuffle of 0..numSlots-1 is drawn whenever iteration is 0. Iteration moves on
 * one slot per activation, so a cycle of N slots takes N+1 activations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * This sequencer has the ability to randomly select the sequence to be fired
 */ 
[Serializable]
public class LEBRandomSequencer : LEBlock {
	public int iteration;
	public int numSlots = 3;
	private int[] sequence;

	public LEBRandomSequencer () : base() {
	}
		
	
	public override void setup() {
		addProperty("EndSlot", LEBlockPropertyType.PTInt, numSlots);
		addSocket("EndSocket", LESocketType.Multiple, null, LESocketMode.Out);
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
		// Sockets holds EndSocket as well as the Propagate_ outputs, hence Count-1. Lowering
		// EndSlot from 5 to 3 collects indexes 3 and 4 for removal.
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
	 * OnActivate: propagate to next exit
	 */
	public override bool onActivate() {
		// generate a set of random sequence one for every loop cycle
		if (iteration == 0) {
			sequence = new int[numSlots];
			List<int> values = new List<int>();
			for (int i=0; i<sequence.Length; i++) {
				values.Add(i);
			}
			// Draws without replacement, so sequence is a permutation; for 3 slots it might come
			// out as 2,0,1.
			for (int i=0; i<sequence.Length; i++) {
				int pos = UnityEngine.Random.Range(0, values.Count);
				sequence[i] = values[pos];
				values.RemoveAt(pos);
			}
		}
		
		// Checks both bounds because numSlots changes only in refreshSockets, while EndSlot is
		// read live.
		if (iteration >= numSlots || iteration >= getPropertyInt("EndSlot")) {
			propagate("EndSocket");
			iteration = 0;
		} else {
			propagate("Propagate_"+sequence[iteration]);
			iteration++;
		}
		
		return false;
	}
	
	
	public override string stringInfo() {
		return "Random Sequencer: "+iteration + "/" + getPropertyInt("EndSlot");
	}
	
	public override void reset() {
		iteration = 0;
	}
	
	public override void onPropertyValueChange(string name) {
		if (name == "EndSlot") {
			refreshSockets();
		}
	}
}
