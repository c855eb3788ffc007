/*
 * Fires a delegate once accumulated frame time reaches a period given in milliseconds. ToggleEvery
 * alternates between two delegates on successive firings, counting them in pass. Both methods add
 * to the same elapsed total.
 */
using UnityEngine;

public class TimedExecution
{
    private float elapsed = 0;
    protected int pass = 0;

    public delegate void TimedDelegate();

    public TimedExecution()
    {
    }

    public bool ExecuteEvery(int msec, float deltaTime, TimedDelegate toCall)
    {
		elapsed += deltaTime;
		// With msec 100 and 0.016-second frames, the seventh call fires, when elapsed reaches
		// 0.112 and 112 is at least 100.
		if(elapsed * 1000 >= msec)
        {
            elapsed = msec/1000f - elapsed;
            toCall();
            return true;
        }
        return false;
    }

    public bool ToggleEvery(int msec, float deltaTime, TimedDelegate toCallFirst, TimedDelegate toCallSecond)
    {
        elapsed += deltaTime;
        if (elapsed * 1000 >= msec)
        {
            elapsed = msec/1000f - elapsed;
            if (pass % 2 == 0)
                toCallFirst();
            else
                toCallSecond();
            pass++;
            return true;
        }
        return false;
    }
}
