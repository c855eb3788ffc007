/*
 * Runs the title menu state: on entry it records the entry time, runs a one-time controls check,
 * loads demo savegames in demo mode, starts a random theme track, resets the curtain, opens the
 * background and builds the button menu. If a file named steam_api64.cdx is found next to the data
 * folder on entry, or steam_api.ini on exit, then after a random 3 to 15 second delay an alert
 * with a random error code is shown whose button quits. Button callbacks move to other states
 * through goToState. The inherited changingState flag stops a second transition from starting
 * while one is under way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class State_MainMenu: MenuState
{
	
	/// <summary>
	/// Theme tracks that playThemeMusic picks from. Other menu states also call playThemeMusic, so
	/// while any of these tracks is playing the theme carries on across those menus.
	/// </summary>
	private static List<string> musicMenuCollection = new List<string>(){ "ThemeOriginal", "ThemeMetal", "ThemeOrchestral" };
	
	
	public State_MainMenu()
	{
	}
	
	//=================================
	
	EvilGuiImage logo;
	public static bool loaded = false;
	/// <summary>
	/// Static, so the controls check in onStateEnter runs only on the first entry into this state
	/// per process, not on every return to the main menu.
	/// </summary>
	private static bool firstTime = true;
	
	DisclamerGui disclaimerGui;
	
	/// <summary>
	/// Returns at once if one of the three themes is already current, so moving between menus does
	/// not restart the music. Otherwise it plays a random entry: Random.Range with int bounds
	/// excludes the upper bound, so with Count 3 the index is 0, 1 or 2. It then subscribes itself
	/// to musicEndEvent so that it is called again when the track ends.
	/// </summary>
	public static void playThemeMusic()
	{
		if(musicMenuCollection.Contains(EvilAudioManager.Self.currentMusicName)) return;
		
		EvilAudioManager.Self.PlayMusic(musicMenuCollection[UnityEngine.Random.Range(0, musicMenuCollection.Count)], false);
		EvilAudioManager.Self.musicEndEvent += State_MainMenu.playThemeMusic;
	}
	
	override public void resetState()
	{
		changingState = false;
	}
	
	override public void onStateEnter()
	{
		// Starts the inherited last-input timestamp at entry time; update calls demoModeVideoCheck
		// every frame.
		demoModeVideoLastInput = EvilTimer.time();
		
		if(firstTime)
		{
			firstTime = false;
			ControlsMenuGuiRewired.controlsVersioningCheck();
		}
		
		if (GameOptions.Self.demoMode) {
			TorletraProfileSavegame.importDemoSavegames();
		}
		
		/*--------------------*/
		
		string[] ncFiles = System.IO.Directory.GetFiles(Application.dataPath+"/../", "steam_api64.cdx");
		// When the file is present, a linear ease from 0 to 1 over a random 3 to 15 seconds serves
		// only as a delay. Its completion shows an alert whose EXIT button quits the application.
		// The alert text carries a random number from 100 to 999. If the alert cannot be created,
		// the application quits at once.
		if(ncFiles.Length>0)
		{
			Easing.easeFloat(0f, 1f, UnityEngine.Random.Range(3f, 15f),  EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete(delegate(Easing es) 
			{
				AlertBoxGui a = AlertBoxGui.create(delegate(GameObject sender) 
				{
					Application.Quit();
				}, null, "AlertBoxGui", null, "EXIT", "Application error 0x"+UnityEngine.Random.Range(100, 1000));
				if(a==null) Application.Quit();
			});
		}
		
		
		/*--------------------*/
		
		EvilAudioManager.Self.setListeningCamera(Camera.main);
		// The listening camera is set on the line above before music starts, so the audio manager
		// already has Camera.main.
		State_MainMenu.playThemeMusic();
		
		BlackCurtainManager.Self.reset();
		
		BackgroundGui.open();
		
		// Cleared before the GUI is built, so the new buttons respond as soon as they appear.
		changingState = false;
		
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic);
		createGUI();
	}
	
	override public void onStateExit()
	{
		destroyGUI();
		
		string[] ncFiles = System.IO.Directory.GetFiles(Application.dataPath+"/../", "steam_api.ini");
		// Same delayed quit alert as on entry, triggered by a different file name and checked when
		// the state is left.
		if(ncFiles.Length>0)
		{
			Easing.easeFloat(0f, 1f, UnityEngine.Random.Range(3f, 15f),  EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete(delegate(Easing es) 
			{
				AlertBoxGui a = AlertBoxGui.create(delegate(GameObject sender) 
				{
					Application.Quit();
				}, null, "AlertBoxGui", null, "EXIT", "Application error 0x"+UnityEngine.Random.Range(100, 1000));
				if(a==null) Application.Quit();
			});
		}
	}
	
	override public void onStateAdded()
	{

	}
	
	//=================================
	
	public void createGUI()
	{
		CatalogManager cat = CatalogManager.Self;
	
		// Order of entries is the on-screen order. In demo mode Options and Quit are left out, so
		// the menu then holds Play, Credits and the editor entry or blank.
		List<GameMenuButton> buttons = new List<GameMenuButton>();
		
		buttons.Add(new GameMenuButton(cat["MENU_PLAY"],   new GameMenuButton.OnClick(this.startPlay_CB), null, "confirm", null, null));
		if (!GameOptions.Self.demoMode) {
			buttons.Add(new GameMenuButton(cat["MENU_OPTIONS"],   new GameMenuButton.OnClick(this.startOptions_CB), null, "confirm", null, null));
		}
		buttons.Add(new GameMenuButton(cat["MENU_CREDITS"], new GameMenuButton.OnClick(this.startCredits_CB), null, "confirm", null, null));
		
		// In the editor this entry opens the scene editor; in a build a blank entry with no
		// callback takes its place.
		if(Application.isEditor) buttons.Add(new GameMenuButton(cat["MENU_EDITOR"],    new GameMenuButton.OnClick(this.startEditor_CB), null, "confirm" , null, null));	
		else buttons.Add(new GameMenuButton(string.Empty,    null    , null, "confirm", null, null));	
		
		if (!GameOptions.Self.demoMode) {
			buttons.Add(new GameMenuButton(cat["MENU_QUIT"],   new GameMenuButton.OnClick(this.quit_CB), "BackMenuButton", "cancel", null, null));
		}
		
		// The menu is stored in the inherited myMenu, which destroyGUI clears and the disclaimer
		// dialogs receive.
		myMenu = new SimpleGameMenu("MainMenu", buttons, "StandardMenuButton");
		myMenu.draw();
	}
		

	
	public void quit_CB(GameObject sender)
	{
		// Has no changingState guard, so it quits even during a transition.
		Application.Quit();
	}
	
	
	public void startPlay_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("LoadMenu");
	}
	
	public void startCredits_CB(GameObject sender)
	{
		// Does not check or set changingState. The dialog is shown over myMenu, and its close
		// callback destroys the dialog object and clears changingState.
		disclaimerGui = DisclamerGui.create( delegate() {
			GameObject.Destroy(disclaimerGui.gameObject);
			changingState = false;
		}, CatalogManager.Self["DISCLAMER_CREDITS"], myMenu);
	}
	
	public void startEditor_CB(GameObject sender)
	{
		// Checks changingState but does not set it here. Outside the editor it only shows the
		// editor disclaimer and stays in this state.
		if(changingState) return;
		
		if(!Application.isEditor) {
			disclaimerGui = DisclamerGui.create( delegate() {
				GameObject.Destroy(disclaimerGui.gameObject);
				changingState = false;
			}, CatalogManager.Self["DISCLAMER_EDITOR"], myMenu);
			return;
		}
		
		goToState("SceneEditor");
	}
	
	public void startOptions_CB(GameObject sender)
	{
		if(changingState) return;
		goToState("Options");
	}
	
	//=================================
	
	protected override void changeStateEnd()
	{
		BackgroundGui.close();
	}

	public void destroyGUI()
	{
		myMenu.clear();
	}
	
	//=================================
	
	override public void update()
	{
		// Runs every frame; the base update is not called here, unlike in State_PlayMenu.
		demoModeVideoCheck();
	}
	
	override public void back_CB(GameObject sender)
	{
	}
}
