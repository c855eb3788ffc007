/*
 * Runs its added states in list order. start resets the position and enters the first state. Each
 * nextState exits the current state, then resets and enters the next one, and raises onSequenceEnd
 * once the list is exhausted.
 */
using UnityEngine;
using System.Collections.Generic;

public class SequenceStateManager : StateManager {

    private List<SequenceState> states;
    private int _statePos;

    public event sequenceEndReached onSequenceEnd;

    public SequenceStateManager() : base()
    {
        states = new List<SequenceState>();
        reset();
    }

    public void pauseState()
    {
        ((SequenceState)currentState).pause();
    }
    public void playState()
    {
        ((SequenceState)currentState).play();
    }

    public void reset()
    {
        // A position of -1 means before the first step, so the first nextState moves to index 0.
        _statePos = -1;
        currentState = null;
    }

    public void addState(SequenceState _state)
    {
        states.Add(_state);
        _state.myManager = this;
        _state.onStateAdded();
    }

    public void start()
    {
        reset();
        nextState();
    }

    public void nextState()
    {
        if (currentState != null)
            currentState._onStateExit();

        if (++_statePos < states.Count)
        {
            currentState = states[_statePos];
            currentState.resetState();
            currentState._onStateEnter();
        }
        else
        {
            // Past the last step, currentState still points at it, so another nextState exits it
            // again and raises the event again.
            if (onSequenceEnd != null)
                onSequenceEnd();
        }
    }
}
