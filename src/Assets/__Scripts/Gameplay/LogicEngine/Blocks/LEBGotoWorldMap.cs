/*
 * Logic block that returns campaign play to the world map and does nothing when no campaign
 * gameplay exists.
 */
using System;

[Serializable]
public class LEBGotoWorldMap : LEBlock {
	public LEBGotoWorldMap() : base() {}
	public override void setup() {
	}
	public override bool onActivate() {
		if(CampaignGameplay.Self != null) {
			CampaignGameplay.Self.gotoWorldMap();
		}
		return false;
	}
	public override string stringInfo() {
		return "Goto World Map";
	}
	public override void reset () {}
}
