/*
 * Runs an animation-timed action on top of the warned-action flow. After any warning,
 * _startWarnedAction fires the animator trigger and records the start time. Each
 * _handleWarnedAction tick then compares elapsed timer time with the activation moment
 * (activationFrame × 0.033) and with animationTime. Subclasses hook in through three methods:
 * _animatedActionActivation is called once and is followed by the activation price,
 * _animatedActionHandleBeforeEnd runs each tick until the end, and _animatedActionEnding runs at
 * the end.
 */
using UnityEngine;
public class CharacterActionAnimated : CharacterActionWarned
{
    float startTime;
    public float animationTime;
	public float activationFrame;
	public string animTrigger;
    bool hasShot;

    public CharacterController.Action.OnActionEvent onAnimatedActivation;

    protected override bool _allowStartAction()
    {
        // Refuses to start when activation would fall after the animation ends; for example,
        // activationFrame 7 gives 7 × 0.033 = 0.231, so animationTime must be at least that.
        if (animationTime < (activationFrame * 0.033f))
        {
            Debug.LogError("Animated action has termination time shorter than activation time!!!");
            return false;
        }
        return true;
    }

    protected override void _initAction()
    {
		// Immovable characters get zero timings, so activation and ending both happen on the first
		// tick where any time has passed.
		if (controller.characterPrefab.immovable)
		{
			animationTime = 0f;
			activationFrame = 0f;
			animTrigger = "IMMOVABLE";
		}

        // Default timings when no trigger is configured: activation at 0.231, end at 0.35.
        if (animTrigger.IsNullOrEmpty())
        {
            animationTime = 0.35f;
            activationFrame = 7.0f;
            animTrigger = "powerActivation";
        }
    }

    protected override void _startWarnedAction()
    {
        hasShot = false;
        controller.animatorSetTrigger(animTrigger);
        startTime = EvilTimer.timers[0].time;
    }

    protected override void _handleWarnedAction()
    {
        if (!hasShot)
        {
            if (EvilTimer.timers[0].time - startTime > (activationFrame * 0.033f))
            {
                _animatedActionActivation();
                if (onAnimatedActivation != null)
                    onAnimatedActivation();

                hasShot = true;
				payActionActivationPrice();
			}
        }

        // This is not an else, so the tick that activates also checks the end; with animationTime
        // already passed, the action finishes on that same tick.
        if (hasShot)
        {
            if (EvilTimer.timers[0].time - startTime > animationTime)
            {
                _animatedActionEnding();

                actionIsActive = false;
                animStateBusy = false;
                finishAction();
            }
            else
            {
                _animatedActionHandleBeforeEnd();
            }
        }
    }

    protected virtual void _animatedActionHandleBeforeEnd()
    { }

    protected virtual void _animatedActionActivation()
    { }
    protected virtual void _animatedActionEnding()
    { }
}
