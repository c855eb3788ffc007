/*
 * Shows a line of text at the top of the screen as a sequence step lasting waitTime seconds. On
 * entry it creates a transparent label, fades it in over fadeTime and schedules a fade-out. A
 * separate easing lasting waitTime sets skip when it completes, and the next update then advances.
 * On exit the GUI is destroyed under "SequenceText".
 */
using UnityEngine;

public class SequenceState_TextTime : SequenceState 
{

    private float waitTime;
    private float fadeTime = 0.5f;
    private string textToWrite;
    private bool skip;
    private EvilGuiLabel label; 

	public SequenceState_TextTime(string text, float time) : base() {
        waitTime = time;
        textToWrite = text;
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
        label = EvilGuiLabel.create("SequenceText." + textToWrite, textToWrite, 0, 64, null, EvilGuiComponent.Align.Top, EvilGuiComponent.Align.Middle);
        label.setColor(new Color(1, 1, 1, 0));

        Easing.easeFloat(0, 1, fadeTime, EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingProgressFloat((Easing es, float val) =>
        {
            label.setColor(new Color(1, 1, 1, val));
        });
        // The fade-out starts at waitTime minus twice fadeTime. With waitTime 3 and fadeTime 0.5
        // it runs from 2 to 2.5 seconds, and the text stays hidden for the last half second.
        Easing.easeFloat(1, 0, fadeTime, EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingProgressFloat((Easing es, float val) =>
        {
            label.setColor(new Color(1, 1, 1, val));
        }).setDelay(waitTime - fadeTime*2);

        Easing.easeFloat(0, 1, waitTime, EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingComplete((Easing es) =>
        {
            skip = true;
        });
    }

    public override void onStateExit()
    {
        EvilGui.Self.destroyGui("SequenceText");
    }

    public override void onStateAdded()
    {
    }
}
