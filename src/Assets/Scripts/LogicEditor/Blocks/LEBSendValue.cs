using System;

/**
 * Bag used to send a value to LEBReciveValue
 */ 
[Serializable]
public class LEBPropertyValue {
	public string id;
	public LEBProperty value;
}


/**
 * Send an encapsulated value as data of a LEBPropertyValue
 */ 
[Serializable]
public class LEBSendValue : LEBlock {
	public LEBSendValue () : base() {	
	}
	
	
	public override void setup() {
		addProperty("Id", LEBlockPropertyType.PTString);
		addProperty("Value", LEBlockPropertyType.PTFloat);
		// Value may change type. A receiving LEBReciveValue whose default has a different type
		// sends its default instead.
		properties["Value"].canChangeType = true;
		addSocket("Value", LESocketType.Multiple, typeof(LEBPropertyValue), LESocketMode.Out);
	}
	
	/**
	 * Event: block activated
	 */
	public override bool onActivate() {	
		LEBPropertyValue property = new LEBPropertyValue();
		// A new bag is built on every activation. Its id is matched against the receiver's
		// DesiredId.
		property.id = getPropertyString("Id");
		property.value = new LEBProperty(property.id);
		property.value.readFrom(properties["Value"]);
		
		propagate("Value", false, property);		
		
		return false;
	}	

	public override string stringInfo() {
		return "Send: "+getPropertyString("Id");
	}
	
	public override void reset() {
	}
}
