/*
 * Logic block gate: the Enable and Disable inputs switch it, and activations propagate only while
 * it is enabled, returning true when blocked.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBEnableDisable : LEBlock {
	/// <summary>
	/// Starts enabled, so activations pass before any input arrives.
	/// </summary>
	bool act = true;
	
	public LEBEnableDisable() : base() {}
	public override void setup() {
		addSocket("Enable",LESocketType.Multiple,null,LESocketMode.In);
		addSocket("Disable",LESocketType.Multiple,null,LESocketMode.In);
		addSocket("Propagate",LESocketType.Multiple,null,LESocketMode.Out);
		
	}
	
	public override bool onActivate() {
		if(act) {
			propagate("Propagate");
		}
		return !act;
	}
	
	public override void onInputSocket(string name, object value) {
		if(name == "Enable") act = true;
		if(name == "Disable") act = false;
	}
	
	
	public override string stringInfo() {
		return "ED: " + act.ToString();
	}
	public override void reset () {}
}
