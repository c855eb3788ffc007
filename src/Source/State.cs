/*
 * Base state. Managers call _onStateEnter and _onStateExit, which set running and then call the
 * overridable hook. goToState fades the camera to white and asks myManager to switch state when
 * the fade completes.
 */
using UnityEngine;

public class State {

	public StateManager myManager;
	public bool running;

	public State() {
	}

	public void initState()
	{
		resetState();
	}

	//this must always be called manually
	public virtual void update()
	{
	} 

	public virtual void resetState()
	{
		
	}

	public void _onStateEnter()
	{
		running = true;
		onStateEnter();
	}

	public void _onStateExit()
	{
		running = false;
		onStateExit();
	}


	public virtual void onStateEnter() { }

	public virtual void onStateExit() { }

    public virtual void onStateAdded() { }

	public virtual void goToState(string stateName)
	{
		EvilCameraManager.Self.FadeOutColor(Color.white, GameOptions.Self.menuAppearTime, EasingType.Linear).setOnEasingComplete((Easing es) => {
			myManager.changeToState(stateName);

		});
	}
}
