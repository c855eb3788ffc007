/*
 * Video state that fades in and plays DemoVideo1, 2 and 3 in turn on successive entries; the
 * static lastVideo counter wraps from 3 back to 1 and is shared across instances.
 */
using UnityEngine;

public class State_AttractModeVideo : State {

	static int lastVideo = 1;

	public override void resetState ()
	{
	}
	public override void onStateEnter ()
	{
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic, null);
		TorletraVideoPlayer.Self.playVideo("DemoVideo"+lastVideo);
		lastVideo++;
		if (lastVideo > 3){
			lastVideo = 1;
		}

	}
	public override void onStateAdded ()
	{
	}

	public void createGUI(){
		
	}
	
	public override void update ()
	{

	}





	public override void onStateExit ()
	{
		MouseManager.Self.ShowCursor();
	}
	
}
