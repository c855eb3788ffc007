/*
 * Challenge-complete screen: a menu titled Challenge complete with only a Back button, which
 * returns to MainMenu. On entry it sets the audio listener, opens the background and fades in
 * before drawing the menu; on exit it clears the menu. changingState is set on the first Back
 * press so later presses are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class State_ChallengeComplete : MenuState
{

    public static bool loaded = false;

    public override void update() {
        
    }

    private ControlsMenuGui controlsGui;

    int currentLanguage;

    public override void resetState() {
        changingState = false;
    }
    public override void onStateEnter() {
        EvilAudioManager.Self.setListeningCamera(Camera.main);
        changingState = false;
        BackgroundGui.open();
        EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic, null);
        createGUI();
    }

    public override void onStateExit() {
        destroyGUI();
    }

    public override void onStateAdded() {
    }

    public void createGUI() {
        // Stores the index of the active language in CatalogManager.languages; if none matches,
        // currentLanguage keeps its previous value, which starts at 0.
        for (int i = 0; i < CatalogManager.languages.Length; i++) {
            if (CatalogManager.languages[i] == CatalogManager.currentLanguage) {
                currentLanguage = i;
                break;
            }
        }
        CatalogManager catalog = CatalogManager.Self;
        List<GameMenuButton> buttons = new List<GameMenuButton>();
        buttons.Add(new GameMenuButton(catalog["MENU_BACK"], back_CB, "BackMenuButton", "cancel", null, null));
        // The title is a literal string, not a catalog key.
        myMenu = new SimpleGameMenu("Challenge complete", buttons, "StandardMenuButton");
        myMenu.draw();
    }


    public override void back_CB(GameObject sender) {
        if (changingState)
            return;
        changingState = true;
        goToState("MainMenu");
    }

    protected override void changeStateEnd() {
        if (controlsGui != null) {
            controlsGui.destroy();
        }
        BackgroundGui.close();
    }

    public void destroyGUI() {
        if (controlsGui != null) {
            controlsGui.destroy();
        }
        myMenu.clear();
    }
}
