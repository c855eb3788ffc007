using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Edits quality, resolution and screen mode as pending values held in fields, and only applies
/// them when Apply is pressed. createGUI reads the current settings into those fields, and the
/// three toggle callbacks cycle them and relabel the pressed button. apply_CB applies the pending
/// values, remembers the previous ones and opens a confirmation dialog. Confirming saves the
/// settings; reverting restores the previous ones. Both outcomes clear changingState.
/// </summary>
public class State_VideoOptions: MenuState
{
	
	public State_VideoOptions()
	{
	}
	
	//=================================
	
	ControlsMenuGui controlsGui;
	
	bool fullScreen;
	Resolution[] resolutions;
	string[] qualities;

	/// <summary>
	/// Index into resolutions; -1 means the current screen size is not in the list, in which case
	/// the screen's own size is shown and used.
	/// </summary>
	int currentResolution = -1;
	int currentQuality = -1;
	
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
		fullScreen = Screen.fullScreen;

		resolutions= Screen.resolutions;
		// First entry matching the current width and height. If none match, the index keeps its
		// previous value, -1 on the first build.
		for(int i=0; i<resolutions.Length; ++i)
		{
			if(Screen.width == resolutions[i].width && Screen.height == resolutions[i].height)
			{ 
				currentResolution = i;
				break;
			}
		}

		qualities = QualitySettings.names;
		currentQuality = QualitySettings.GetQualityLevel();
		
		CatalogManager cat = CatalogManager.Self;
		
		List<GameMenuButton> buttons = new List<GameMenuButton>();
		buttons.Add(new GameMenuButton(qualityString()+"\n"+cat["MENU_QUALITY"],   new GameMenuButton.OnClick(this.quality_CB), "TwoLinesMenuButton", "confirm", null, null));
		buttons.Add(new GameMenuButton(resolutionString()+"\n"+cat["MENU_RESOLUTION"],   new GameMenuButton.OnClick(this.resolution_CB), "TwoLinesMenuButton", "confirm", null, null));
		buttons.Add(new GameMenuButton(fullscreenString()+"\n"+cat["MENU_SCREEN_MODE"],   new GameMenuButton.OnClick(this.fullscreen_CB), "TwoLinesMenuButton", "confirm" , null, null));
		buttons.Add(new GameMenuButton(string.Empty,    null    , null, "confirm", null, null));
		
		buttons.Add(new GameMenuButton(cat["MENU_APPLY"],   new GameMenuButton.OnClick(this.apply_CB), "BackMenuButton", "confirm", null, null));
		buttons.Add(new GameMenuButton(cat["MENU_BACK"],   back_CB, "BackMenuButton", "cancel", null, null));

		myMenu = new SimpleGameMenu("MainMenu", buttons, "StandardMenuButton");
		myMenu.draw();
	}
	
	public void quality_CB(GameObject sender)
	{
		if(changingState) return;
		
		// Advances with wraparound and skips names starting with '_'. With names Low, _Hidden,
		// High and current 0, index 1 is skipped and 2 is chosen.
		do
		{
			currentQuality = (currentQuality + 1) % qualities.Length;
		}while(qualities[currentQuality][0] == '_');
		
		// Only the pressed button's label changes; the setting itself is applied in apply_CB.
		sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(qualityString()+"\n"+CatalogManager.Self["MENU_QUALITY"]);
	}
	
	public void resolution_CB(GameObject sender)
	{
		if(changingState) return;

		// From -1 the first press selects index 0; after the last entry it wraps back to 0.
		currentResolution ++;
		if(currentResolution >= resolutions.Length)	currentResolution = 0;
		
		sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(resolutionString()+"\n"+CatalogManager.Self["MENU_RESOLUTION"]);
	}
	
	public void fullscreen_CB(GameObject sender)
	{
		if(changingState) return;

		fullScreen = !fullScreen;
		
		sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(fullscreenString()+"\n"+CatalogManager.Self["MENU_SCREEN_MODE"]);
	}
	
	private string qualityString()
	{
		return qualities[currentQuality];
	}
	
	private string resolutionString()
	{
		if(currentResolution >= 0)	return resolutions[currentResolution].width + "x"+ resolutions[currentResolution].height;
		return Screen.width + "x"+ Screen.height;
	}
	
	private string fullscreenString()
	{
		if(fullScreen)	return CatalogManager.Self["FULLSCREEN"];
		return CatalogManager.Self["WINDOW_MODE"];
	}
	

	public void apply_CB(GameObject sender)
	{
		if(changingState) return;
		changingState = true;
		
		// The previous screen mode, resolution and quality are captured before applying, so that
		// the revert callback can restore them.
		bool lastFullScreen = Screen.fullScreen;
		Resolution lastResolution = Screen.currentResolution;
		// With no listed resolution chosen, the current resolution is applied again with only the
		// screen mode changed.
		if(currentResolution < 0)	ScreenResolution.apply(Screen.currentResolution, fullScreen);
		else ScreenResolution.apply(resolutions[currentResolution], fullScreen);
		
		int lastQuality = QualitySettings.GetQualityLevel();
		QualitySettings.SetQualityLevel(currentQuality);
		
		// changingState stays set until either callback runs, so the other buttons do nothing
		// while the dialog is open.
		ConfirmResolutionChangeGui.create (
				delegate(GameObject sender2) 
				{
					ScreenResolution.saveResolutionAndQuality();
					changingState = false;
				}, delegate(GameObject sender2) {
					ScreenResolution.apply(lastResolution, lastFullScreen);
					QualitySettings.SetQualityLevel(lastQuality);
					changingState = false;
				}
			, null, myMenu);


		EvilCameraManager.Self.CreateFadePlane();
	}
	
	override public void back_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("Options");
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
