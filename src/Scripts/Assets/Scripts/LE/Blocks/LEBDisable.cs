/*
 * Block with a single In socket, "disable", that deactivates its parent state when a signal
 * arrives; activating the block itself does nothing.
 */
using UnityEngine;

[System.Serializable]
public class LEBDisable : LEBlock 
{
    public LEBDisable() : base()  
    {
    }

    public override void setup()
	{
		addSocket("disable", LESocketType.Multiple, null, LESocketMode.In);
	}

    public override bool onActivate()
    {
        return false;
    }

	public override void onInputSocket (string name, object value)
	{
		if (name == "disable")
		{
			parentState.deactivate();
		}
	}

	public override string stringInfo()
	{
		return "Disable";	
	}
	
	public override void  reset()
	{

	}
}
