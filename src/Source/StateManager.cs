/*
 * Holds states registered by name and keeps one current. changeToState exits the current state,
 * then resets and enters the new one. update forwards only to the current state.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateManager {

	Dictionary<string, State> registeredStates;
	protected State currentState;

	public StateManager() {
		registeredStates = new Dictionary<string, State>();
	}

	public void update() 
	{
		if (currentState != null)
			currentState.update();
	}
    public void addState(State _state, string _stateName)
    {
		// Reusing a name replaces the entry, but currentState keeps referring to the old state
		// until the next change.
		registeredStates[_stateName] = _state;
		_state.myManager = this;
        _state.onStateAdded();
	}

	public virtual void changeToState(string _stateName)
	{
        // An unknown name is logged and the current state stays active.
        if (!registeredStates.ContainsKey(_stateName))
        {
            EvilLogger.log("StateManager: state not found: [" + _stateName + "]", LogMode.error);
            return;
        }

        if (currentState != null)
			currentState._onStateExit();

		currentState = registeredStates[_stateName];
		currentState.resetState();
		currentState._onStateEnter();
	}
}
