/*
 * Logic block that calls a named method, through Unity SendMessage, on the graph engine's object
 * with MessageParam as its string argument.
 */
using System;

[Serializable]
public class LEBCallFunction : LEBlock {
	public LEBCallFunction() : base() {}
	public override void setup() {
		addProperty("MethodName",LEBlockPropertyType.PTString);
		addProperty("MessageParam",LEBlockPropertyType.PTString);
	}
	public override bool onActivate() {
		// DontRequireReceiver lets the call pass silently when no component has that method.
		parentState.parentGraph.myEngine.SendMessage(getPropertyString("MethodName"),getPropertyString("MessageParam"),UnityEngine.SendMessageOptions.DontRequireReceiver);
		return false;
	}
	public override string stringInfo() {
		return "CallFunction: " + getPropertyString("MethodName") + "\n" + getPropertyString("MessageParam");
	}
	public override void reset () {}
}
