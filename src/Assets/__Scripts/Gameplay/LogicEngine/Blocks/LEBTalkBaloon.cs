/*
 * Logic block that shows a talk balloon over the owning character, with text picked at random from
 * Count catalog entries, then propagates. Editing Count rebuilds the Value0 to ValueN-1 properties
 * to match.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBTalkBaloon : LEBlock {
	public LEBTalkBaloon() : base() {}
	public override void setup() {
		addProperty("Count",LEBlockPropertyType.PTInt,1);
		properties["Count"].canLinkVaraible = false;
		addProperty("Duration",LEBlockPropertyType.PTFloat,2f);
		addSocket("Propagate",LESocketType.Multiple);
		rebuildProperties();
	}
	void rebuildProperties() {
		LEBlockPropertyType type = LEBlockPropertyType.PTCatalog;
		// Adds any missing Value entry and forces existing ones to the catalog type.
		for(int i = 0; i < getPropertyInt("Count"); ++i) {
			if(!properties.ContainsKey("Value"+i.ToString())) {
				addProperty("Value"+i.ToString(),type);
			}
			else {
				properties["Value"+i.ToString()].propertyType = type;
			}
		}
		// Tries every index from properties.Count-1 down to Count; because properties also holds
		// Count and Duration, this reaches past the highest Value index. Example: lowering Count
		// from 3 to 1 removes Value2 and Value1.
		for(int i = properties.Count - 1,limit = getPropertyInt("Count"); i >= limit; --i) {
			properties.Remove("Value"+i.ToString());
		}
	}
	public override void onPropertyValueChange(string name) {
		if(name == "Count" || name == "Value0") {
			// Count is clamped to at least 1 so the random pick in onActivate always has an index.
			if(getPropertyInt("Count") < 1)
				properties["Count"].intValue = 1;
			rebuildProperties();
		}
	}
	public override bool onActivate() {
		GameUnitConnector connector = (GameUnitConnector)parentState.parentGraph.myEngine;
		CharacterController controller = connector.GetComponent<CharacterController>();
		// The integer Random.Range excludes its upper bound, giving 0 to Count-1.
		int i = UnityEngine.Random.Range(0,getPropertyInt("Count"));
		controller.myTalkBalloon = TalkBalloonBehaviour.create(
			getPropertyCatalog("Value"+i.ToString()),
			controller.characterPrefab.flyingNumbers,
			controller,
			getPropertyFloat("Duration"));
		propagate("Propagate");
		return false;
	}
	public override string stringInfo() {
		return "Pop Talk Baloon";
	}
	public override void reset () {}
}
