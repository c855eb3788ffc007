/*
 * Block that asks the video player to play the named video material, passing NextSceneName and
 * GoToMain along.
 */
using UnityEngine;

[System.Serializable]
public class LEBPlayVideo : LEBlock
{
	public LEBPlayVideo() : base() {}
	
	override public void setup()
	{
		addProperty("VideoMaterialName", LEBlockPropertyType.PTString, string.Empty);
		addProperty("NextSceneName", LEBlockPropertyType.PTString, string.Empty);
		addProperty("GoToMain", LEBlockPropertyType.PTBool, false);
		addSocket("OnStart", LESocketType.Multiple, null, LESocketMode.Out);
		addSocket("OnEnd", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	override public bool onActivate()
	{
		// The block passes itself so the player can call back into it. OnStart and OnEnd are never
		// propagated from this class.
		TorletraVideoPlayer.Self.playVideo(getPropertyString("VideoMaterialName"), getPropertyString("NextSceneName"), getPropertyBool("GoToMain"), this);
		return false;
	}
	
	public override string stringInfo()
	{
		return "PlayStoryVideo";
	}
	
	public override void reset()
	{
		
	}
	
}
