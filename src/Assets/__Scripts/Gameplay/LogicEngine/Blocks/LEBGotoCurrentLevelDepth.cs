/*
 * Logic block that sends campaign play to the depth in LevelDepth (default -1); outside campaign
 * gameplay it does nothing.
 */
using System;

[Serializable]
public class LEBGotoCurrentLevelDepth : LEBlock {
	public LEBGotoCurrentLevelDepth() : base() {}
	
	public override void setup() {
		addProperty("LevelDepth", LEBlockPropertyType.PTInt, -1);
	}
	public override bool onActivate() {
		if(CampaignGameplay.Self != null) {
			CampaignGameplay.Self.gotoDepth(getPropertyInt("LevelDepth"));
		}
		return false;
	}
	public override string stringInfo() {
		return "Goto Depth";
	}
	public override void reset () {}
}
