/*
 * Save-slot menu with three slot buttons and a back button, all drawn through SimpleGameMenu.
 * Picking a slot tries to load the save for that slot. If it loads, a difficulty picker appears:
 * confirming stores the difficulty and moves to PlayMenu, while cancelling deletes that save and
 * re-enables the menu. A slot with no loadable save goes straight to PlayMenu. The changingState
 * flag blocks repeated presses while a transition or dialog is pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_LoadMenu : MenuState {

	public static bool loaded = false;

	
	public override void update ()
	{
		base.update ();
		demoModeVideoCheck ();
	}

	
	public override void resetState()
	{
		changingState = false;
	}
	public override void onStateEnter ()
	{
		EvilAudioManager.Self.setListeningCamera (Camera.main);
		State_MainMenu.playThemeMusic();
		BackgroundGui.open();
		
		changingState = false;
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic, null);
		createGUI();
	}
	
	public override void onStateExit ()
	{
		destroyGUI();
	}
	
	public override void onStateAdded ()
	{
	}
	
	public void createGUI(){
        CatalogManager catalog = CatalogManager.Self;
        List<GameMenuButton> buttons = new List<GameMenuButton>();
        buttons.Add(new GameMenuButton("1", confirm_CB, "SavegameMenuButton", "confirm", null, null));
        buttons.Add(new GameMenuButton("2", confirm_CB, "SavegameMenuButton", "confirm", null, null));
        buttons.Add(new GameMenuButton("3", confirm_CB, "SavegameMenuButton", "confirm", null, null));
        buttons.Add(new GameMenuButton(catalog["MENU_BACK"], back_CB, "BackMenuButton", "cancel", null, null));
        myMenu = new SimpleGameMenu("MainMenu", buttons, "StandardMenuButton");
        myMenu.draw();
    }
    public override void back_CB(GameObject sender)
	{
		if (changingState)
			return;
		
		changingState = true;
		goToState("MainMenu");
	}

	public void confirm_CB(GameObject sender)
	{
		if (changingState)
			return;

		changingState = true;

        // The selector stays disabled while the difficulty dialog is open; the cancel path
        // re-enables it and clears changingState so another slot can be chosen.
        myMenu.buttonSelector.disableSelector(false, false);

        // The slot key is the name of the button's parent object, not the label text.
        if (TorletraProfileSavegame.load(sender.transform.parent.name)) {
            sender.GetComponent<SavegameButtonBehaviour>().hideHint = true;

            SelectDifficultyGui.create(delegate (int difficulty) {

                TorletraProfileSavegame.setDifficulty(difficulty);

                goToState("PlayMenu");
            }, delegate () {

            TorletraProfileSavegame.delete(sender.transform.parent.name);
            sender.GetComponent<SavegameButtonBehaviour>().hideHint = false;

            myMenu.buttonSelector.enableSelector(false);


            changingState = false;

            });
        } else {

            goToState("PlayMenu");
        }
    }
	
    protected override void changeStateEnd ()
	{
		BackgroundGui.close();
	}
	
	public void destroyGUI(){
		myMenu.clear();
	}
}
