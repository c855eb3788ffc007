/*
 * Logic block that adds a button labelled ItemName to the menu held in the graph variable
 * SimpleMenu. A menu block in the same graph must have set that variable earlier.
 */
using System;
using UnityEngine;

[Serializable]
public class LEBSimpleMenuItem : LEBlock {
	public LEBSimpleMenuItem() : base() {}
	public override void setup() {
		addProperty("ItemName",LEBlockPropertyType.PTString);
		addProperty("DeactivateOnSelected", LEBlockPropertyType.PTBool);
		addSocket("Selected",LESocketType.Multiple);
	}
	public override bool onActivate() {
		SimpleGameMenu menu = parentState.parentGraph.getVariable("SimpleMenu") as SimpleGameMenu;
		GameMenuButton button = new GameMenuButton(getPropertyString("ItemName"),
					(UnityEngine.GameObject sender)=>{
						Debug.Log("Clicked item");
						// Runs on click, not on activation, and passes DeactivateOnSelected along
						// with the propagation.
						propagate("Selected", getPropertyBool("DeactivateOnSelected"));
					});
		menu.addButton(button);
		return false;
	}
	
	public override string stringInfo() {
		return "MI: " + getPropertyString("ItemName");
	}
	public override void reset () {}
}
