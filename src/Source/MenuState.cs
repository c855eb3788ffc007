/*
 * Base for menu screens. Each update turns a Cancel press into a back request. goToState fades the
 * camera to white before swapping states, and sets a flag that blocks further back requests during
 * the fade. Subclasses hook the fade through changeStateBegin and changeStateEnd, and can call
 * demoModeVideoCheck to jump to the attract video after idle time.
 */
using UnityEngine;
using Rewired;

public class MenuState : State {

	protected bool changingState = false;
	protected SimpleGameMenu myMenu;

	public static float demoModeVideoWait = 30f;
	/// <summary>
	/// Static, so the idle timer is shared by all menu states and carries over when switching
	/// between them.
	/// </summary>
	public static float demoModeVideoLastInput = 0f;

	public override void update()
	{
		//check for back menu queue
		if (!changingState && ReInput.players.SystemPlayer.GetButtonDown("Cancel"))
		{
			EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
			
			back_CB(null);
		}
	}

	public override void goToState (string stateName)
	{
		changingState = true;
		changeStateBegin();

		if (myMenu != null)
			myMenu.buttonSelector.menuStateIsChanging = true;

		// The menu is destroyed and the state switched only when the fade completes, and
		// changeStateEnd runs before the menu is destroyed.
		EvilCameraManager.Self.FadeOutColor(Color.white, GameOptions.Self.menuAppearTime, EasingType.Linear).setOnEasingComplete((Easing es) => {
			changeStateEnd();
			if (myMenu != null)
				myMenu.destroy();
			myManager.changeToState(stateName);
		});
	}

	protected virtual void changeStateBegin() { }

	protected virtual void changeStateEnd() { }

	public virtual void back_CB(GameObject sender)
	{
		Debug.LogWarning("Back Function Not Implemented for this State");
	}

	protected void demoModeVideoCheck()
	{ 
		//demomode on: playing attract mode video after some time
		if (!GameOptions.Self.demoMode)
		{
			demoModeVideoLastInput = EvilTimer.time();
			return;
		}

		//check any keypress to bring back the user normal behaviour
		if ( ReInput.players.SystemPlayer.GetAnyButton() )
			demoModeVideoLastInput = EvilTimer.time();

		else if ((EvilTimer.time() > (demoModeVideoLastInput + demoModeVideoWait)))
		{
			// With the wait at 30 and the last input at 100, the first check after time 130 starts
			// the attract video, and the timer is then reset.
			this.goToState("AttractModeVideo");
			demoModeVideoLastInput = EvilTimer.time();			
		}
	}
}
