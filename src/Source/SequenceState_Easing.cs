/*
 * Wraps an easing as a sequence step. The easing is paused on construction, played when the step
 * is entered, and paused or resumed along with the sequence. With skip false, the step advances on
 * the first update after the easing completes. With skip true, it advances on its first update and
 * leaves the easing running.
 */
using UnityEngine;

public class SequenceState_Easing : SequenceState {

    private bool completed = false;
    private Easing ease;

    public SequenceState_Easing(Easing es, bool skip) : base()
    {
        ease = es;
        ease.pause();

        if (!skip)
            es.setOnEasingComplete((Easing _es) => { completed = true; });
        else
            completed = true;
    }

    public SequenceState_Easing(Easing es) : base()
    {
        bool skip = false;

        ease = es;
        ease.pause();

        if (!skip)
            es.setOnEasingComplete((Easing _es) => { completed = true; });
        else
            completed = true;
    }

    public override void update()
    {
        if (completed)
            next();
    }
    public override void resetState()
    {
        
    }

    public override void play()
    {
        ease.play();
    }
    public override void pause()
    {
        ease.pause();
    }

    public override void onStateEnter()
    {
        ease.play();
    }

    public override void onStateExit()
    {
    }

    public override void onStateAdded()
    {
    }
}
