/*
 * Intro state that plays an IntroGui sequence with sounds bound to frame numbers: an impact effect
 * at frames 0 and 2 and the theme music at frame 5. Releasing any button on Rewired's system
 * player plays a confirm sound and jumps to MainMenu, and changingState blocks repeats.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_Intro : MenuState {

	public static bool loaded = false;



	

	private IntroGui gui;

	

	
	public override void resetState(){}
	
	private int state;
	public override void onStateEnter (){

		EvilAudioManager.Self.setListeningCamera (Camera.main);
		EvilAudioManager.Self.SetMusicFadeTime(1);
        gui = IntroGui.create(new Dictionary<int, IntroGui.OnSequenceFrame>() {
            { 0, delegate {
						EvilAudioManager.Self.PlaySFX("3DSOUND", "impattoGeneric", EvilAudioManager.LoopType.NoLoop);
				} },
            { 2, delegate {
						EvilAudioManager.Self.PlaySFX("3DSOUND", "impattoGeneric", EvilAudioManager.LoopType.NoLoop);
				}},
			{ 5, State_MainMenu.playThemeMusic }

			});

		
		BackgroundGui.open();
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic, null);
		createGUI();
	}
	
	public override void onStateAdded (){
	}
	
	public void createGUI(){
		
	}


	public override void update()
	{
		if (changingState)
			return;

		if (Rewired.ReInput.players.SystemPlayer.GetAnyButtonUp()){
			changingState = true;
			EvilAudioManager.Self.PlaySFX("GLOBAL", "startConfirm", EvilAudioManager.LoopType.NoLoop);
			goToState("MainMenu");
			return;
        }
    }


    protected override void changeStateBegin ()
	{
		base.changeStateBegin ();
		// Calling onStateExit at the start of the change shows the cursor again before the
		// transition; the IntroGui object is only destroyed in changeStateEnd.
		onStateExit();
    }


    public override void onStateExit()
	{
		destroyGUI();
		MouseManager.Self.ShowCursor();
	}
	protected override void changeStateEnd ()
	{
		BackgroundGui.close();
		if (gui!=null){
			Object.Destroy(gui.gameObject);
		}
	}
	
	public void destroyGUI(){
		
	}
}
