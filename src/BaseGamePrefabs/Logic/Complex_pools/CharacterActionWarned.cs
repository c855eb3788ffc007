/*
 * Adds an optional warning delay before an action really starts. With warningTime above zero,
 * start scales it by the global warning multiplier and turns NPCs toward their target. Each tick
 * then shows a yellow mark once and counts down; at zero it calls _startWarnedAction and
 * onWarnedActionStart, then pays the activation price. Without a warning, the warned start happens
 * immediately and no price is paid here. After the warning, every tick goes to
 * _handleWarnedAction.
 */
using UnityEngine;
public class CharacterActionWarned : CharacterController.Action
{
    float startTime;
    bool hasWarned;
    public float warningTime = 0f;
    float currentWarningTime = 0f;
    public CharacterController.Action.OnActionEvent onWarnedActionStart;

    protected override void _startAction()
    {
        if (warningTime > 0f)
        {
            // For example, warningTime 0.5 with a multiplier of 2 waits 1.0 of timer time.
            currentWarningTime = warningTime * GameOptions.Self.warningTimeScaleMultiplier;
            startTime = EvilTimer.timers[0].time;
            hasWarned = false;

			if (controller.characterType != CharacterController.CharacterType.Player)
			{
				// rotate towards target if possible
				npcController.setDirectionToFaceTarget();
			}
        }
        else
        {
            currentWarningTime = 0f;
            _startWarnedAction();

            if (onWarnedActionStart != null)
                onWarnedActionStart();
        }
    }

    protected override void _handleAction()
    {
        // currentWarningTime doubles as the phase flag: a value above zero means the action is
        // still warning.
        if (currentWarningTime > 0f)
        {
            if (!hasWarned)
            {
                hasWarned = true;
                GameObject mark = SceneManager.Self.AddGamePrefab("StaticObjects/Effects/WarningYellow", controller.characterPrefab.flyingNumbers.position + new Vector3(0f, 0f, 0.1f), Quaternion.identity).gameObject;
                float xScale = mark.transform.localScale.x * Mathf.Sign(mark.transform.localScale.x);
                if (controller.isFacingRight())
                {
                    mark.transform.localScale = new Vector3(xScale, mark.transform.localScale.y, mark.transform.localScale.z);
                }
                else
                {
                    mark.transform.localScale = new Vector3(-xScale, mark.transform.localScale.y, mark.transform.localScale.z);
                }
            }

            // The tick that reaches zero starts the action, but _handleWarnedAction only begins on
            // the following tick.
            currentWarningTime -= EvilTimer.timers[0].deltaTime;
            if (currentWarningTime <= 0f)
            {
                _startWarnedAction();

                if (onWarnedActionStart != null)
                    onWarnedActionStart();

                payActionActivationPrice();
            }
            else
            {
                _handleWarnedActionBeforeWarning();
            }
        }
        else
        {
            _handleWarnedAction();
        }
    }

    protected virtual void _startWarnedAction()
    { }

    protected virtual void _handleWarnedAction()
    { }

    protected virtual void _handleWarnedActionBeforeWarning()
    { }
}
