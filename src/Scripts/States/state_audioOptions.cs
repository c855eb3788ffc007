/*
 * Audio options menu showing master, music and effects volumes as percentages, plus toggles for
 * muting music and effects. Each volume row has plus and minus handlers that move the value by
 * 0.05, relabel the pressed button from the value read back from EvilAudioManager, and save the
 * settings. The effects level is read from the first SFX group and written to all groups at once.
 * Mute toggles are ignored while a state change is pending, and Back leads to MainMenu.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_AudioOptions : MenuState {

	public static bool loaded = false;

	private ControlsMenuGui controlsGui;

	public override void resetState ()
	{
		changingState = false;
	}
	public override void onStateEnter ()
	{
		EvilAudioManager.Self.setListeningCamera (Camera.main);
		changingState = false;
		BackgroundGui.open();
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic, null);
		createGUI();
	}
	
	public override void onStateExit ()
	{
		destroyGUI();
	}

	private bool fullScreen = false;

	public override void onStateAdded ()
	{
	}
	
	public void createGUI(){

        CatalogManager catalog = CatalogManager.Self;

        List<GameMenuButton> buttons = new List<GameMenuButton>();

        // Labels round to two places and multiply by 100, so a volume of 0.75 is shown as 75.
        buttons.Add(new GameMenuButton(catalog["MENU_MASTER_VOLUME"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.masterAudioVolume, 2) * 100), null, "StandardMenuButtonOperators", "confirm", masterUp_CB, masterDown_CB));
        buttons.Add(new GameMenuButton(catalog["MENU_MUSIC"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.getLinearMusicMaxVolume(), 2) * 100), null, "StandardMenuButtonOperators", "confirm", musicUp_CB, musicDown_CB));
        // Only SFXS[0] is read for the displayed effects level; sfxUp_CB and sfxDown_CB keep all
        // groups equal by setting them together.
        buttons.Add(new GameMenuButton(catalog["MENU_EFFECTS"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.SFXS[0].GetLinearGroupMaxVolume(), 2) * 100), null, "StandardMenuButtonOperators", "confirm", sfxUp_CB, sfxDown_CB));

        // ON means muted, so the text reflects the mute flag, not whether sound is playing.
        string muteMusic = (EvilAudioManager.Self.mutedMusic ? "ON" : "OFF");
        buttons.Add(new GameMenuButton(catalog["MENU_MUTE_MUSIC"] + " " + muteMusic,toggleMuteMusic_CB, null, "confirm", null,  null));

        string muteSfx = (EvilAudioManager.Self.mutedAllSfx ? "ON" : "OFF");
        buttons.Add(new GameMenuButton(catalog["MENU_MUTE_SFX"] + " " + muteSfx,toggleMuteSfx_CB, null, "confirm", null,  null));

        buttons.Add(new GameMenuButton(catalog["MENU_BACK"], back_CB, "BackMenuButton", "cancel", null, null));

        myMenu = new SimpleGameMenu("MainMenu", buttons, "StandardMenuButton");
        myMenu.draw();
        

    }
    void masterUp_CB(GameObject sender) {
        // The new value is read back for the label, so the label shows whatever EvilAudioManager
        // stored after the change.
        EvilAudioManager.Self.masterAudioVolume = EvilAudioManager.Self.masterAudioVolume + 0.05f;

        CatalogManager catalog = CatalogManager.Self;
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_MASTER_VOLUME"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.masterAudioVolume, 2) * 100));
        // Saving after every step persists the change at once, even if the menu is left without
        // any confirmation.
        AudioSettings.saveCurrentAudioSettings();
    }
    void masterDown_CB(GameObject sender) {
        EvilAudioManager.Self.masterAudioVolume = EvilAudioManager.Self.masterAudioVolume - 0.05f;

        CatalogManager catalog = CatalogManager.Self;
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_MASTER_VOLUME"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.masterAudioVolume, 2) * 100));
        AudioSettings.saveCurrentAudioSettings();
    }

    void musicUp_CB(GameObject sender) {
        // The linear value is read through getLinearMusicMaxVolume and the sum is written to
        // maxMusicVolume; the label reads it back the same way.
        EvilAudioManager.Self.maxMusicVolume = EvilAudioManager.Self.getLinearMusicMaxVolume() + 0.05f;

        CatalogManager catalog = CatalogManager.Self;
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_MUSIC"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.getLinearMusicMaxVolume(), 2) * 100));
        AudioSettings.saveCurrentAudioSettings();
    }
    void musicDown_CB(GameObject sender) {
        EvilAudioManager.Self.maxMusicVolume = EvilAudioManager.Self.getLinearMusicMaxVolume() - 0.05f;

        CatalogManager catalog = CatalogManager.Self;
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_MUSIC"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.getLinearMusicMaxVolume(), 2) * 100));
        AudioSettings.saveCurrentAudioSettings();
    }

    void sfxUp_CB(GameObject sender) {
        // Stepping from group 0 and writing every group means that any difference between groups
        // is replaced by group 0's level plus 0.05.
        EvilAudioManager.Self.SetAllSfxGroupsMaxVolume(EvilAudioManager.Self.SFXS[0].GetLinearGroupMaxVolume() + 0.05f);

        CatalogManager catalog = CatalogManager.Self;
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_EFFECTS"] + " " + (UtilityMethods.RoundToDigit(EvilAudioManager.Self.SFXS[0].GetLinearGroupMaxVolume(), 2) * 100));
        AudioSettings.saveCurrentAudioSettings();
    }
    void sfxDown_CB(GameObject sender)
    {
        EvilAudioManager.Self.SetAllSfxGroupsMaxVolume(EvilAudioManager.Self.SFXS[0].GetLinearGroupMaxVolume() - 0.05f);

        CatalogManager catalog = CatalogManager.Self;
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_EFFECTS"]+" "+ (UtilityMethods.RoundToDigit(EvilAudioManager.Self.SFXS[0].GetLinearGroupMaxVolume(),2) * 100));
        AudioSettings.saveCurrentAudioSettings();
    }


    /// <summary>
    /// Unlike the volume handlers, the toggles check changingState, so a press during a transition
    /// does nothing.
    /// </summary>
    public void toggleMuteMusic_CB(GameObject sender) {
        if (changingState)
            return;


        // The toggle is applied before saving so the stored settings include the new mute state;
        // the label is then rebuilt from EvilAudioManager.mutedMusic.
        AudioSettings.toggleMuteMusic();
        AudioSettings.saveCurrentAudioSettings();

        CatalogManager catalog = CatalogManager.Self;
        string muteMusic = (EvilAudioManager.Self.mutedMusic ? "ON" : "OFF");
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_MUTE_MUSIC"] + " " + muteMusic);
    }
    public void toggleMuteSfx_CB(GameObject sender) {
        if (changingState)
            return;

        // Same order as the music toggle, using mutedAllSfx for the label.
        AudioSettings.toggleMuteSfx();
        AudioSettings.saveCurrentAudioSettings();

        CatalogManager catalog = CatalogManager.Self;
        string muteSfx = (EvilAudioManager.Self.mutedAllSfx ? "ON" : "OFF");
        sender.GetComponent<SimpleGameMenuButtonBehaviour>().setLabel(catalog["MENU_MUTE_SFX"] + " " + muteSfx);
    }




	
	public override void back_CB(GameObject sender)
	{
		if (changingState)
			return;
		
		// Set before goToState so repeated back presses during the transition are ignored.
		changingState = true;
		goToState("MainMenu");
	}
	
    protected override void changeStateEnd ()
	{
		if (controlsGui!=null){
			controlsGui.destroy();
		}
		
		BackgroundGui.close();
	}
	
	public void destroyGUI(){
		
		if (controlsGui!=null){
			controlsGui.destroy();
		}
		
		// Clears the menu built in createGUI; onStateExit calls this.
		myMenu.clear();
	}
}
