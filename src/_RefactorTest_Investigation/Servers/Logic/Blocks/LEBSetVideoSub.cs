/*
 * Block that shows a catalog subtitle through VideoSubtitles for Lifetime.
 */
using UnityEngine;

[System.Serializable]
public class LEBSetVideoSub : LEBlock
{
	public LEBSetVideoSub() : base() {}
	
	override public void setup()
	{
		addProperty("Subtitle", LEBlockPropertyType.PTCatalog);
		addProperty("Lifetime", LEBlockPropertyType.PTFloat, 0f);
	}
	
	override public bool onActivate()
	{

		// A Lifetime of exactly 0 passes 1000 as the lifetime instead.
		if (getPropertyFloat ("Lifetime") == 0.0f) {
			VideoSubtitles.Self.setSubtitle (getPropertyCatalog ("Subtitle"), 1000f);
		} else {
			VideoSubtitles.Self.setSubtitle (getPropertyCatalog ("Subtitle"), getPropertyFloat ("Lifetime"));
		}


		return false;
	}
	
	public override string stringInfo()
	{
		return "SetStoryVideoSub";
	}
	
	public override void reset()
	{
	}
}
