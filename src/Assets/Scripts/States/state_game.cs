/*
 * Game-play state that applies a pending level, shows a loading screen and starts play through a
 * chain of easing callbacks. On entry, a level stored in the static openLevel fields is passed to
 * switchLevel, and the fields are then reset so the request is used only once. A white fade-in,
 * gameplay initialisation, a one-frame wait, closing the loading screen and a second fade run
 * strictly in that order. Only the last step clears GamePlayManager.loading. Exit tears the game
 * down and reactivates the menu camera.
 */
using UnityEngine;

public class State_Game : State {

	public static BelsalorGameplay gameplay;

	public static string openLevel=null;
    public static string openLevelSpawnPoint = string.Empty;
    public static int openLevelDepth = 0;
	public void switchLevel(string level, string spawnPoint = "", int depth=0){
		GamePlayManager.Self.nextSpawnPointCode=spawnPoint;
        gameplay.level = level;
	}

	public override void resetState ()
	{

	}
	
	public override void onStateEnter ()
	{
		if (!string.IsNullOrEmpty(openLevel)){
			switchLevel(openLevel, openLevelSpawnPoint, openLevelDepth);
			openLevel = null;
            openLevelSpawnPoint = string.Empty;
            openLevelDepth = 0;
        }


		State_MainMenu.loaded = false;
		LoadingGui loadingGui = LoadingGui.create();

      
        
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.InQuadratic, Color.white)

			.setOnEasingComplete(delegate(Easing es) {
		
			GamePlayManager.Self.initializeGamePlay(gameplay, delegate(){
						Easing.easeNextFrame(string.Empty, delegate(Easing _es){
							loadingGui.close().setOnEasingComplete(delegate(Easing __es){
								EvilCameraManager.Self.FadeIn(GameOptions.Self.gameFadeInTime, EasingType.OutCubic, Color.white)
									.setOnEasingComplete(delegate(Easing ___es){
										GamePlayManager.loading = false;
									});
							});
						}, RenderTimerType.UnityUpdate);
					});
		});
	}

	
	public override void onStateExit ()
	{

		GamePlayManager.Self.tearDownGame();

		GameOptions.Self.menuCamera.gameObject.SetActive(true);
	}
	
	public override void onStateAdded ()
	{
	}

	public void createGUI(){

	}

	public Easing destroyGUI(){
		return new Easing();
	}
	
}
