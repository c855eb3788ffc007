using System;
using UnityEngine;

/**
 * This block propagates an input drain given an input and a property value
 * @node LEBDemux
 * @endnode
 */ 
[Serializable]
public class LEBVariableDemux : LEBlock {
	public LEBVariableDemux () : base() {
	}
	
	public override void setup() {
		addProperty("Count", LEBlockPropertyType.PTInt, 2);
		properties["Count"].canLinkVaraible = false;
		addProperty("MasterValue", LEBlockPropertyType.PTInt, 0);
		properties["MasterValue"].canChangeType = true;
		
		refreshSockets("Output_", "Count");
		refreshProperties("CheckValue_", "Count");
	}
	
	/**
	 * OnActivate: fire every output whose check value matches the master value
	 */
	public override bool onActivate() {
		// Values are compared as strings, so a MasterValue of any type can be compared with the
		// CheckValue text.
		string masterValue = getPropertyString("MasterValue");
		// CheckValue_ and Output_ are numbered from 1 to Count. Every match fires, so several
		// outputs may fire at once.
		for (int i=1; i<=getPropertyInt("Count"); i++) {
			Debug.Log("Demux: "+parentState.name+" "+getPropertyString("CheckValue_"+i)+"=="+masterValue);
			if (getPropertyString("CheckValue_"+i) == masterValue) {
				Debug.Log("Demux: "+parentState.name+" fire: Output_"+i);
				propagate("Output_"+i);
			}
		}

		return false;
	}

	public override void onPropertyValueChange(string name) {
		// Any property change clamps Count to at least 1 before the outputs and check values are
		// rebuilt.
		if (getPropertyInt("Count") < 1) {
			properties["Count"].intValue = 1;
		}
		
		refreshSockets("Output_", "Count");
		refreshProperties("CheckValue_", "Count");
	}
	
	
	public override string stringInfo() {
		return "Var Demux: "+getPropertyValue("MasterValue").ToString();
	}
	
	public override void reset() {
	}
}
