/*
 * Logic block that creates a menu named MenuName and stores it in the graph variable SimpleMenu,
 * where item blocks read it.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBSimpleMenu : LEBlock {
	public LEBSimpleMenu() : base() {}
	public override void setup() {
		addProperty("MenuName",LEBlockPropertyType.PTString);
	}
	public override bool onActivate() {
		parentState.parentGraph.setVariable("SimpleMenu", new SimpleGameMenu(getPropertyString("MenuName")));
		return false;
	}
	
	public override string stringInfo() {
		return "SimpleMenu";
	}
	public override void reset () {}
}
