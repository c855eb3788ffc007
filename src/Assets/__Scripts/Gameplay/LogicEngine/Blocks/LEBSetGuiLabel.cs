/*
 * Logic block that sets a named GUI label's text from a catalog Value, either at once or behind a
 * fade.
 */
using System;
using UnityEngine;

[Serializable]
public class LEBSetGuiLabel : LEBlock {
	public LEBSetGuiLabel() : base() {}
	public override void setup() {
		addProperty("Name",LEBlockPropertyType.PTString);
		addProperty("Value",LEBlockPropertyType.PTCatalog);
		addProperty("Fade",LEBlockPropertyType.PTBool);
		addProperty("FadeTime",LEBlockPropertyType.PTFloat);
	}
	public override bool onActivate() {
		EvilGuiLabel label = EvilGui.Self.getComponent<EvilGuiLabel>(getPropertyString("Name"));
		float fadeTime = getPropertyFloat("FadeTime");
		if(getPropertyBool("Fade")) {
			label.disappear(fadeTime);
			// The text change waits for a timer of FadeTime, the same length as the fade out
			// started above, so the old text is replaced once it has faded.
			Easing.easeFloat(0f,1f,fadeTime,EasingType.Linear,RenderTimerType.UnityUpdate)
				.setOnEasingComplete( (Easing es)=>{
					label.setText(getPropertyCatalog("Value"));
				});
			// Called right away rather than in the callback, with FadeTime passed as both
			// arguments.
			label.appear(fadeTime,fadeTime);
		}
		else {
			label.setText(getPropertyCatalog("Value"));
		}
		return false;
	}
	
	public override string stringInfo() {
		return "SetGuiLabel: " + getPropertyString("Name")
			 + "\n" + getPropertyString("Value");
	}
	public override void reset () {}
}
