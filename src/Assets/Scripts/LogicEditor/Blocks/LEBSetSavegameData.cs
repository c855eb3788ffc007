/*
 * Stores the Value property under the Id key in the profile savegame, choosing the setter from the
 * property's current type.
 */
using System;

/**
 * This block set a savegame variable
 */ 
[Serializable]
public class LEBSetSavegameData : LEBlock {
	public LEBSetSavegameData () : base() {
	}
	
	public override void setup() {
		addProperty("Value", LEBlockPropertyType.PTFloat);
		properties["Value"].canChangeType = true;
		addProperty("Id", LEBlockPropertyType.PTString);
	}
	
	
	/**
	 * onActivate: set the savegame value
	 */ 
	public override bool onActivate() {
		string id = getPropertyString("Id");
		
		// Value can change type in the editor, so the switch follows its type at the moment of
		// activation. A type other than the four listed writes nothing. A float set to 2.5 goes
		// through SetFloat.
		switch (properties["Value"].propertyType) {
			case LEBlockPropertyType.PTBool:
				TorletraProfileSavegame.SetBool(id, getPropertyBool("Value"));
			break;
			case LEBlockPropertyType.PTString:
				TorletraProfileSavegame.SetString(id, getPropertyString("Value"));	
			break;
			case LEBlockPropertyType.PTFloat:
				TorletraProfileSavegame.SetFloat(id, getPropertyFloat("Value"));
			break;
			case LEBlockPropertyType.PTInt:
				TorletraProfileSavegame.SetInt(id, getPropertyInt("Value"));			
			break;
		}
		
		return false;
	}	
		
	
	public override void reset() {
	}
	
	public override string stringInfo() {
		return "SetSavegameData "+ getPropertyString("Id");
	}
}
