/*
 * Logic block that redraws the current GameDialog if one exists and otherwise does nothing; it has
 * no sockets, so nothing propagates from it.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LEBOpenGameDialog : LEBlock
{
	public LEBOpenGameDialog() {}

    public override void setup()
    {
    }
    
    public override bool onActivate()
    {
        if (GameDialog.currentDialog != null)
            GameDialog.currentDialog.draw();
        return false;
    }

	public override string stringInfo()
    {
		return "Open Dialog";
	}

    public override void reset()
    {
    }
}
