/*
 * Attract-mode menu state. It hides the cursor, opens the background, fades in, plays one of three
 * theme tracks chosen at random and shows the logo screen. Any key press plays a confirm sound and
 * moves to MainMenu, and changingState stops a second trigger. On transition, the logo and
 * leaderboard GUIs are disabled first and destroyed when the change ends.
 */
using UnityEngine;

public class State_AttractMode : MenuState {

    private LeaderboardGui leaderboardGui;
    private LogoGui logoGui;

	int i = 0;
	public override void update ()
	{
		if (changingState)
			return;
		


		for (int _i = 0; _i < 4; _i++){
				if ( Input.anyKeyDown ){
					changingState = true;
					EvilAudioManager.Self.PlaySFX("GLOBAL", "startConfirm", EvilAudioManager.LoopType.NoLoop);
					goToState("MainMenu");
					return;
				}
		}
	}
	
	public override void resetState()
	{
	}
	public override void onStateEnter ()
	{	
		
		MouseManager.Self.HideCursor();
		BackgroundGui.open();


		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.Linear, null);
		EvilAudioManager.Self.SetMusicFadeTime(1);
		// Random.Range with int bounds excludes the maximum, so the result is 0, 1 or 2, one value
		// per track.
		switch (UnityEngine.Random.Range(0,3)){
			case 0:
				EvilAudioManager.Self.PlayMusic("ThemeOriginal", true);
				break;
			case 1:
				EvilAudioManager.Self.PlayMusic("ThemeMetal", true);
				break;
			case 2:
				EvilAudioManager.Self.PlayMusic("ThemeOrchestral", true);
				break;
		}
		next();
	}


	void next(){
        logoGui = LogoGui.create();
	}

	public override void onStateExit ()
	{
		MouseManager.Self.ShowCursor();
	}

	public override void onStateAdded ()
	{
	}

	protected override void changeStateBegin ()
	{
        if (leaderboardGui != null)
            leaderboardGui.enabled = false;
        if (logoGui != null)
            logoGui.enabled = false;
    }
	protected override void changeStateEnd ()
	{
		if (leaderboardGui!=null){
            Object.Destroy(leaderboardGui.gameObject);
        }

        if (logoGui != null) {
            Object.Destroy(logoGui.gameObject);
        }

    
		BackgroundGui.close();
	}
}
