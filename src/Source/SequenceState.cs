/*
 * A sequence step; calling next advances its owning SequenceStateManager.
 */
using UnityEngine;

public class SequenceState : State {

    public void next()
    {
        ((SequenceStateManager)myManager).nextState();
    }

    public virtual void pause() { }
    public virtual void play() { }
}
