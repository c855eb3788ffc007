/*
 * Pauses a sequence for waitTime seconds. Entering the step starts an easing of that length whose
 * completion sets skip, and the next update then advances. resetState clears skip each time the
 * step is entered.
 */
using UnityEngine;

public class SequenceState_WaitTime : SequenceState {

    private float waitTime;
    private bool skip;

	public SequenceState_WaitTime(float time) : base() {
        waitTime = time;
	}

    public override void update()
    {
        if (skip)
            next();
    }

    public override void resetState()
    {
        skip = false;
    }


    public override void onStateEnter()
    {
        Easing.easeFloat(0, 1, waitTime, EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingComplete((Easing es)=> 
        {
            skip = true;
        });
    }

    public override void onStateExit()
    {
    }

    public override void onStateAdded()
    {
    }
}
