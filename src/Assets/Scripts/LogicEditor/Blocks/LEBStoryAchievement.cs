using System;

/**
 * This block displays a story achievement gui taking the taxt and texture from the inspector
 */ 
[Serializable]
public class LEBStoryAchievement : LEBlock {
	
	public LEBStoryAchievement () : base() {
	}
	
	public override void setup() {
		addSocket("onClose", LESocketType.Multiple, null, LESocketMode.Out);
		addProperty("content", LEBlockPropertyType.PTCatalog);
	}
		
	/*
	 * OnActivate: propagate
	 */
	public override bool onActivate() {
		// "onClose" fires from the gui's close callback, so downstream blocks wait until the
		// player closes it.
		GameOptions.Self.storyAchievementGui.spawn(getPropertyCatalog("content"), 
			delegate() {
				propagate("onClose");
			});
		
		return false;
	}
	
	
	public override string stringInfo() {
		return "Story achievement";
	}
	
	public override void reset() {
	}	
}
