/*
 * Two logic blocks driving the SimpleGameMenu held in the graph variable SimpleMenu: one clears it
 * and one draws it. Both expect that variable to hold a SimpleGameMenu, since the as-cast yields
 * null otherwise.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LEBClearSimpleMenu : LEBlock
{
	public LEBClearSimpleMenu() { }

    public override void setup()
    {
        this.addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
        this.addSocket("PropagateOnClear", LESocketType.Multiple, null, LESocketMode.Out);
    }

    public override bool onActivate()
    {
        SimpleGameMenu menu = this.parentState.parentGraph.getVariable("SimpleMenu") as SimpleGameMenu;
        // Propagate fires at once, and PropagateOnClear only after the clear easing completes;
        // both deactivate the state.
        Easing ease = menu.clear();

        ease.setOnEasingComplete((_es) =>
        {
            this.propagate("PropagateOnClear", true);
        });
        this.propagate("Propagate", true);

        return false;
    }

    public override string stringInfo()
    {
        return "Clear Menu";
    }

    public override void reset()
    {
    }
}

[System.Serializable]
public class LEBDrawSimpleMenu : LEBlock
{
	public LEBDrawSimpleMenu() { }

    public override void setup()
    {
    }

    public override bool onActivate()
    {
        SimpleGameMenu menu = this.parentState.parentGraph.getVariable("SimpleMenu") as SimpleGameMenu;
        menu.draw();
        return false;
    }

    public override string stringInfo()
    {
        return "Draw Menu";
    }

    public override void reset()
    {
    }
}
