/*
 * Logic block that sets the global dialog pause to its Enabled property when activated; it has no
 * output socket.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LEBToggleDialogPause : LEBlock
{
	public LEBToggleDialogPause() {}

    public override void setup()
    {
        this.addProperty("Enabled", LEBlockPropertyType.PTBool);
    }
    
    public override bool onActivate()
    {
        GamePlayManager.dialogPause(this.getPropertyBool("Enabled"));
        return false;
    }

	public override string stringInfo()
    {
		return "Toggle Dialog";
    }

    public override void reset()
    {
    }
}
