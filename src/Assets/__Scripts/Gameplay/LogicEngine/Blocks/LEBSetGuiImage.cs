/*
 * Logic block that swaps the texture of a named GUI image and sizes it, optionally with a timed
 * fade in, hold and fade out. Timing is chained through easings used as timers. The first lasts
 * FadeInTime, and its completion starts the fade out along with a second timer of StayTime plus
 * FadeOutTime, which propagates onDisappear. Timing properties inside the callbacks are read when
 * those callbacks fire.
 */
using System;
using UnityEngine;

[Serializable]
public class LEBSetGuiImage : LEBlock {
	public LEBSetGuiImage() : base() {}
	public override void setup() {
		addProperty("Name",LEBlockPropertyType.PTString);
		addProperty("Image",LEBlockPropertyType.PTString);
		addProperty("Fade",LEBlockPropertyType.PTBool);
		addProperty("FadeInTime",LEBlockPropertyType.PTFloat);
		addProperty("StayTime",LEBlockPropertyType.PTFloat);
		addProperty("FadeOutTime",LEBlockPropertyType.PTFloat);
		addProperty("Relative",LEBlockPropertyType.PTBool);
		addProperty("Width",LEBlockPropertyType.PTFloat);
		addProperty("Height",LEBlockPropertyType.PTFloat);
		
		addSocket("onDisappear",LESocketType.Multiple);
	}
	public override bool onActivate() {
		EvilGuiImage img = EvilGui.Self.getComponent<EvilGuiImage>(getPropertyString("Name"));
		float fadeInTime = getPropertyFloat("FadeInTime");
		string imgPath = getPropertyString("Image");
		if(getPropertyBool("Fade")) {
			img.setAlpha(0);
			// Load failures are swallowed, so the image keeps its previous texture and size, but
			// the fade still runs.
			try {
				Texture2D tex = ResourceManager.loadTexture(imgPath);
				if(tex != null) {
					img.setImage(tex);
					resize(img);
				}
			} catch {}
			img.appear(fadeInTime);
			Easing.easeFloat(0f,1f,fadeInTime,EasingType.Linear,RenderTimerType.UnityUpdate)
				.setOnEasingComplete( (Easing es)=>{
					img.disappear(getPropertyFloat("FadeOutTime"),getPropertyFloat("StayTime"));
					// Example: FadeInTime 0.5, StayTime 2 and FadeOutTime 1 propagate onDisappear
					// 3.5 seconds after activation.
					Easing.easeFloat(0f,1f,getPropertyFloat("FadeOutTime") + getPropertyFloat("StayTime"),EasingType.Linear,RenderTimerType.UnityUpdate)
						.setOnEasingComplete( (Easing _es)=>{
							propagate("onDisappear");
						});
				});
		}
		else {
			// Without Fade the texture comes from Resources.Load and onDisappear never propagates.
			try {
				Texture2D tex = (Texture2D)Resources.Load(imgPath);
				if(tex != null) {
					img.setImage(tex);
					resize(img);
				}
			} catch{}
		}
		return false;
	}
	
	void resize(EvilGuiImage image) {
		if(getPropertyBool("Relative")) {
			image.setCoordsType(EvilGuiComponent.CoordsType.Relative);
		}
		else {
			image.setCoordsType(EvilGuiComponent.CoordsType.Absolute);
		}
		image.w = getPropertyFloat("Width");
		image.h = getPropertyFloat("Height");
		// The parent refresh is put off to the next frame, after the new coordinate type and size
		// are set.
		Easing.easeNextFrame(string.Empty,(Easing es)=>{
			if(image.parentComponent != null)
				image.parentComponent.refresh();
		});
	}
	
	public override string stringInfo() {
		return "SetGuiImage: " + getPropertyString("Name")
			 + "\n" + getPropertyString("Image");
	}
	public override void reset () {}
}
