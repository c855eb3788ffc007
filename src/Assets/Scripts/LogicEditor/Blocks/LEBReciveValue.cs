/*
 * Takes a LEBPropertyValue from the active parameter and, when its id equals DesiredId, emits its
 * value on the Value socket. The socket's type follows the DefaultValue property's type. The
 * default is sent instead when the incoming value has a different type.
 */
using System;
using UnityEngine;


/**
 * Recive an encapsualted value sent by LEBSendValue
 */ 
[Serializable]
public class LEBReciveValue : LEBlock {
	public LEBReciveValue () : base() {	
	}
	
	
	public override void setup() {
		addProperty("DesiredId", LEBlockPropertyType.PTString);
		addProperty("DefaultValue", LEBlockPropertyType.PTFloat);
		properties["DefaultValue"].canChangeType = true;
		properties["DefaultValue"].canLinkVaraible = false;
		
		updateBlock();
	}
	
	private void updateBlock() {
		// The existing socket is dropped, together with its links, only when its type no longer
		// matches DefaultValue's type.
		if (sockets.ContainsKey("Value")) {
			LEBlockPropertyType? t = LEBProperty.getPropertyType(sockets["Value"].valueType);
			if (t != null && t != properties["DefaultValue"].propertyType) {
				sockets["Value"].disconnect();
				sockets.Remove("Value");
			}
		}
		
		addSocket("Value", LESocketType.Multiple, LEBProperty.getPropertyType(properties["DefaultValue"].propertyType), LESocketMode.Out);
	}
	
	
	/**
	 * OnActivate: If the message values match properties test, set the variable value and fire output
	 */
	public override bool onActivate() {		
		if (parentState.activeParam != null) {
			if (parentState.activeParam.GetType() != typeof(LEBPropertyValue)) {
				// Any other parameter type is ignored; a null parameter also ends with false.
				return false;
			}
			
			LEBPropertyValue pv = (LEBPropertyValue)parentState.activeParam;
			
			if (pv.id == getPropertyString("DesiredId")) {
				// Example: DefaultValue is a float and an int arrives with the matching id, so the
				// float default is sent.
				if (pv.value.propertyType == properties["DefaultValue"].propertyType) {
					propagate("Value", true, pv.value.getValue());
				} else {
					propagate("Value", true, getPropertyValue("DefaultValue"));
				}
			}
		}
		
		return false;
	}
	
	
	public override void onPropertyValueChange(string name) {
		if (name == "DefaultValue") {
			updateBlock();
		}
	}
	

	
	public override string stringInfo() {
		return "Recive: "+getPropertyString("DesiredId");
	}
	
	public override void reset() {
	}
}
