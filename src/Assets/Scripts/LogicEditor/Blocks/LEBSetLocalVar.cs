/*
 * Writes a value into the Value property of a local-variable element, found by Name among the
 * parent graph's elements. The value comes from the Value property on activation or, with
 * UseInputSocket set, from the Value input socket. Nothing is saved afterwards.
 */
using System;
using UnityEngine;

/**
 * This block set a local variable
 */ 
[Serializable]
public class LEBSetLocalVar : LEBlock {

	public LEBSetLocalVar () : base() {	
	}
	
	public override void setup() {
		addProperty("UseInputSocket", LEBlockPropertyType.PTBool, false);
		properties["UseInputSocket"].canLinkVaraible = false;
		addProperty("Name", LEBlockPropertyType.PTString);
		
		updateBlock();
	}
	
	/// <summary>
	/// Rebuilds the Value property or socket to match UseInputSocket, disconnecting any old socket
	/// first.
	/// </summary>
	private void updateBlock() {
		if (properties.ContainsKey("Value")) {
			properties.Remove("Value");
		}
		
		if (sockets.ContainsKey("Value")) {
			sockets["Value"].disconnect();
			sockets.Remove("Value");
		}
		
		if (!getPropertyBool("UseInputSocket")) {
			addProperty("Value", LEBlockPropertyType.PTFloat);
			properties["Value"].canChangeType = true;				
		} else {
			addSocket("Value", LESocketType.Multiple, null, LESocketMode.In);
		}
	}
	
	private LEBProperty getProperty() {
		string destName = getPropertyString("Name");
		// Logs an error and returns null when no graph element has that name.
		if (!parentState.parentGraph.graphElements.ContainsKey(destName)) {
			Debug.LogError("Graph element not found: "+destName);
			return null;
		}
			
		LEGraphElement element = parentState.parentGraph.graphElements[destName];
		if (element.GetType() != typeof(LEVLocal)) {
			Debug.LogError("Element type incompatible: "+destName);
		}
	
		// Returns the live property object, so readFrom and setValue change the local variable
		// itself.
		return ((LEVLocal)element).properties["Value"];
	}
	
	public override bool onActivate() {
		if (getPropertyBool("UseInputSocket")) {
			return false;
		}
		
		LEBProperty p = getProperty();
		p.readFrom(properties["Value"]);
		
		return false;
	}
	
	
	public override void onInputSocket(string name, object value) {
		if (name == "Value") {
			LEBProperty p = getProperty();
			p.setValue(value);
		}
	}
	

	public override void onPropertyValueChange(string name) {
		if (name == "UseInputSocket") {
			updateBlock();
		}
	}

	
	public override string stringInfo() {
		return "SetLocallVar "+ getPropertyString("Name");
	}
	
	public override void reset() {	
	}
}
