/*
 * Queues sequence steps (easings, delegates, waits or custom states) into a SequenceStateManager,
 * which runs them in order. play registers this manager with Sequencer, which calls update every
 * frame while the sequence is not paused. queueEnd appends a step that unregisters the manager,
 * and subscribes an optional callback that fires when the last step finishes.
 */
using UnityEngine;


public class SequenceManager {
    public SequenceStateManager states;

    private bool paused;
    private bool registered;

	public SequenceManager() {
        states = new SequenceStateManager();
	}

    ~SequenceManager()
    {
        if (registered)
            Sequencer.unregister(this);
    }

    public void pause()
    {
        states.pauseState();
        paused = true;
    }

    /// <summary>
    /// Only the first play registers the manager and starts the first step; later calls resume the
    /// current step. For example, play, pause, play registers once and calls playState twice.
    /// </summary>
    public void play()
    {
        if (!registered)
        {
            Sequencer.register(this);
            states.start();
        }

        registered = true;
        states.playState();
        paused = false;

    }

    public bool isPaused()
    {
        return paused;
    }

    //---------------------------------------------------------------------QUEUES

    public void queue(Easing es, bool skip)
    {
        states.addState(new SequenceState_Easing(es, skip));
    }
    /// <summary>
    /// Sets skip to true, so the easing step can finish without waiting for its easing to complete.
    /// </summary>
    public void queue(Easing es)
    {
        bool skip = true;
        states.addState(new SequenceState_Easing(es, skip));
    }

    public void queue(sequenceDelegate code)
    {
        states.addState(new SequenceState_ExecuteDelegate(code));
    }

    public void queue(SequenceState state)
    {
        states.addState(state);
    }
    public void queue(float time)
    {
        states.addState(new SequenceState_WaitTime(time));
    }

    public void queueEnd(sequenceEndReached end)
    {
        states.addState(new SequenceState_ExecuteDelegate(()=> 
        {
            Debug.Log("muoio");
            Sequencer.unregister(this);
        }));

        states.onSequenceEnd += end;
    }

    public void queueEnd()
    {
        sequenceEndReached end = null;

        states.addState(new SequenceState_ExecuteDelegate(()=> 
        {
            Debug.Log("muoio");
            Sequencer.unregister(this);
        }));

        states.onSequenceEnd += end;
    }

    public void update()
    {
        states.update();
    }
}
