/*
 * Disclaimer state that shows a DisclamerGui and moves on to AttractMode when it is closed. The
 * close callback recreates the same disclaimer while state is negative, and changes state once
 * state is zero or more. Since state starts at 0 and nothing else sets it, the first close leads
 * straight to AttractMode. The GUI object is destroyed when the state change ends.
 */
using UnityEngine;

public class State_Disclamer : MenuState
{

    public static bool loaded = false;

    public override void update() {
    }

    private DisclamerGui gui;
    private int state;

    public override void resetState() {
    }
    void onDisclamerClose() {
        if (state < 0) {
            Object.Destroy(gui.gameObject);
			gui = DisclamerGui.create(onDisclamerClose, CatalogManager.Self["DISCLAMER_START"], null);
		} else {
            goToState("AttractMode");
        }
        state++;
    }
    public override void onStateEnter() {
		gui = DisclamerGui.create(onDisclamerClose, CatalogManager.Self["DISCLAMER_START"], null);
		EvilAudioManager.Self.setListeningCamera(Camera.main);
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

    }
    protected override void changeStateEnd()
    {
        BackgroundGui.close();
        if (gui != null) {
            Object.Destroy(gui.gameObject);
        }
    }

    public void destroyGUI(){

    }
}
