/*
 * Writes a value into the global variable named by Group and Name and saves the global variables
 * straight away. The value comes from the Value property on activation, or from the Value input
 * socket when UseInputSocket is set. updateBlock switches between these two forms.
 */
using System;

/**
 * This block set a global variable
 */ 
[Serializable]
public class LEBSetGlobalVar : LEBlock {

	public LEBSetGlobalVar () : base() {	
	}
	
	public override void setup() {
		addProperty("UseInputSocket", LEBlockPropertyType.PTBool, false);
		properties["UseInputSocket"].canLinkVaraible = false;
		addProperty("Group", LEBlockPropertyType.PTString);
		addProperty("Name", LEBlockPropertyType.PTString);

		updateBlock();
	}
	
	/// <summary>
	/// Removes whichever form of Value exists, dropping socket links and any retyped value, then
	/// adds the form UseInputSocket asks for. A rebuilt property therefore starts again as a float.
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
		return GlobalVariablesManager.Self.getProperty(getPropertyString("Group"), getPropertyString("Name"));
	}
	
	public override bool onActivate() {
		// In socket mode, activation does nothing; writes happen only in onInputSocket.
		if (getPropertyBool("UseInputSocket")) {
			return false;
		}
		
		LEBProperty p = getProperty();
		p.readFrom(properties["Value"]);
		GlobalVariablesManager.Self.save();
		
		return false;
	}
	
	
	public override void onInputSocket(string name, object value) {
		if (name == "Value") {
			LEBProperty p = getProperty();
			p.setValue(value);
			GlobalVariablesManager.Self.save();
		}
	}
	

	public override void onPropertyValueChange(string name) {
		if (name == "UseInputSocket") {
			updateBlock();
		}
	}
	
	public override void reset() {	
	}
	
	public override string stringInfo() {
		return "SetGlobalVar "+ getPropertyString("Group") + "." + getPropertyString("Name");
	}
}
