/*
 * Shows the options hub: Controls and Video (not on PS4, Xbox One or Wii U), Audio, a language
 * toggle and Back. Video, Audio and Back switch states, guarded by changingState. Controls opens
 * an overlay in place and disables the menu until the overlay reports that it has closed. The
 * language entry cycles through CatalogManager.languages, loads and saves the choice, and rebuilds
 * the whole menu so every label is shown in the new language.
 */
using System.Collections.Generic;
using UnityEngine;

public class State_Options: MenuState
{
	
	public State_Options()
	{
	}
	
	//=================================
	
	public static bool loaded = false;
	/// <summary>
	/// Set only while the controls overlay is open. The overlay's close callback clears it, and
	/// destroyGUI and changeStateEnd destroy the overlay if it is still set.
	/// </summary>
	ControlsMenuGuiRewired controlsGui;
	
	bool fullScreen;

	/// <summary>
	/// Index into CatalogManager.languages, kept in step by createGUI and advanced by language_CB.
	/// </summary>
	int currentLanguage;
	
	override public void resetState()
	{
		changingState = false;
	}
	
	override public void onStateEnter()
	{
		EvilAudioManager.Self.setListeningCamera(Camera.main);
		
		changingState = false;
		
		BackgroundGui.open();
		
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic);
		createGUI();
	}
	
	override public void onStateExit()
	{
		destroyGUI();
	}
	
	override public void onStateAdded()
	{

	}
	
	
	//=================================
	
	public void createGUI()
	{
		// Finds the index of the active language. If no entry matches, currentLanguage keeps its
		// previous value (0 on the first build).
		for(int i=0; i<CatalogManager.languages.Length; ++i)
		{
			if(CatalogManager.languages[i] == CatalogManager.currentLanguage)
			{ 
				currentLanguage = i;
				break;
			}
		}
		
		CatalogManager cat = CatalogManager.Self;
		
		List<GameMenuButton> buttons = new List<GameMenuButton>();
		
		if (GameOptions.Self.getBuildPlatform() != GameOptions.BuildPlatform.PS4 &&
			GameOptions.Self.getBuildPlatform() != GameOptions.BuildPlatform.XBOXONE &&
			GameOptions.Self.getBuildPlatform() != GameOptions.BuildPlatform.WIIU) {
			buttons.Add(new GameMenuButton(cat["MENU_CONTROLS"],   new GameMenuButton.OnClick(this.startControls_CB), null, "confirm", null, null));
			buttons.Add(new GameMenuButton(cat["MENU_VIDEO"],   new GameMenuButton.OnClick(this.startVideo_CB), null, "confirm", null, null));
		}
		buttons.Add(new GameMenuButton(cat["MENU_AUDIO"],   new GameMenuButton.OnClick(this.startAudio_CB), null, "confirm", null, null));
		// Two-line label: the active language name on the first line and the localised caption
		// under it.
		buttons.Add(new GameMenuButton(CatalogManager.currentLanguage+"\n"+cat["MENU_LANGUAGE"],   new GameMenuButton.OnClick(this.language_CB), "TwoLinesMenuButton", "confirm", null, null));

		buttons.Add(new GameMenuButton(string.Empty,    null    , null, "confirm", null, null));
		buttons.Add(new GameMenuButton(cat["MENU_BACK"],   back_CB, "BackMenuButton", "cancel", null, null));

		myMenu = new SimpleGameMenu("MainMenu", buttons, "StandardMenuButton");
		myMenu.draw();
	}
	
	
	public void startVideo_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("VideoOptions");
	}
	public void startAudio_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("AudioOptions");
	}

	public void startControls_CB(GameObject sender)
	{
		// The menu is disabled before the guard check, so it stays disabled until the overlay's
		// callback enables it again.
		myMenu.disable();
		
		if(changingState) return;
		changingState=true;
		
		// The close callback undoes everything the open did: it clears changingState, drops the
		// reference so destroyGUI will not destroy the overlay twice, and re-enables the menu.
		controlsGui = ControlsMenuGuiRewired.create( delegate()
		{
			changingState = false;
			this.controlsGui = null;
			myMenu.enable();
		}, null);
	}
	
	
	public void language_CB(GameObject sender)
	{
		if(changingState) return;
		
		// Wraps to the first language after the last; with 3 languages, index 2 becomes 0.
		currentLanguage ++;
		if(currentLanguage >= CatalogManager.languages.Length)	currentLanguage = 0;
		
		CatalogManager.loadCatalog(CatalogManager.languages[currentLanguage]);
		EvilPlayerPrefs.SetString("Language", CatalogManager.languages[currentLanguage]);
		EvilPlayerPrefs.Save();
		
		// Rebuilding is what relocalises the labels, since they are read from the catalog only in
		// createGUI. The old button objects are gone afterwards, so the new menu's selector is
		// told to select again.
		this.destroyGUI();
		this.createGUI();
		myMenu.menuRoot.GetComponentInChildren<UISelectButtonWithKeys>().select(0, 3, false, true);
	}
	
	override public void back_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("MainMenu");
	}
	
	protected override void changeStateEnd()
	{
		if(controlsGui!=null) controlsGui.destroy();
		BackgroundGui.close();
	}

	public void destroyGUI()
	{
		if(controlsGui!=null) controlsGui.destroy();
		myMenu.clear();
	}
}
