using UnityEngine;

// A damage (or, with negative damage, healing) over time whose values are given by the script that attaches it,
// and that removes itself once its duration is over.
public class CustomTimedDotScript : GenericTickingScript
{
    private float endTime = float.MaxValue;

    public void setCustomDotValues(float _damagePerTick, string _element, float duration, TickApplicationMode mode, float _tickingTime, int _stunPerTick)
    {
        damagePerTick = _damagePerTick;
        element = _element;
        tickApplicationMode = mode;
        tickingTime = _tickingTime;
        stunPerTick = _stunPerTick;
        endTime = EvilTimer.time() + duration;
    }

    protected override void _update()
    {
        if (EvilTimer.time() >= endTime)
        {
            endTime = float.MaxValue;
            characterController.removePerkScript(this);
        }
    }
}
