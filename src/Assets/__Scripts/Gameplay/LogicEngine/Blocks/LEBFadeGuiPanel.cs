/*
 * Logic block that fades a named GUI panel in or out over FadeTime seconds, with the Visible flag
 * choosing the direction.
 */
using System;

[Serializable]
public class LEBFadeGuiPanel : LEBlock {
	public LEBFadeGuiPanel() : base() {}
	public override void setup() {
		addProperty("Name",LEBlockPropertyType.PTString);
		addProperty("Visible",LEBlockPropertyType.PTBool);
		addProperty("FadeTime",LEBlockPropertyType.PTFloat);
	}
	public override bool onActivate() {
		// The panel is looked up by its Name property on every activation, so the property must
		// match the GUI component's name exactly.
		EvilGuiPanel panel = EvilGui.Self.getComponent<EvilGuiPanel>(getPropertyString("Name"));
		float fadeTime = getPropertyFloat("FadeTime");
		if(getPropertyBool("Visible"))
			panel.appear(fadeTime);
		else
			panel.disappear(fadeTime);
		return false;
	}
	public override string stringInfo() {
		return "FadeGuiPanel: " + getPropertyString("Name") + "\n" + getPropertyString("Visible");
	}
	public override void reset () {}
}
