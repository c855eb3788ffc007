/*
 * A step that runs its delegate on entry and calls next at once, so the following step is entered
 * during the same call.
 */
using UnityEngine;

public class SequenceState_ExecuteDelegate : SequenceState {

    private sequenceDelegate delegateToExecute;

    public SequenceState_ExecuteDelegate(sequenceDelegate _delegateToExecute)
        : base()
    {
        delegateToExecute = _delegateToExecute;
    }

    public override void update()
    {
    }
    public override void resetState()
    {
        
    }

    public override void onStateEnter()
    {
        delegateToExecute();
        next();
    }
}
