/*
 * Delay block. Activation starts a linear 0-to-1 float ease lasting "Delay" seconds and propagates
 * through "Propagate" when it completes; reset clears the pending ease.
 */
using UnityEngine;

[System.Serializable]
public class LEBDelay : LEBlock 
{
	[System.NonSerialized] private Easing easing;
	public int myID;
	
	public static int delayID = 0;
	
	
	public LEBDelay() : base()  
	{
		
	}
	
    public override void setup()
	{
		addProperty("Delay", LEBlockPropertyType.PTFloat);
		addProperty("Pausable", LEBlockPropertyType.PTBool);
		addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	public override bool onActivate()
	{
		string filter = "LEBLogics";
		// Pausable selects a different easing filter name, "LEBLogics_Pausable" instead of
		// "LEBLogics".
		if (getPropertyBool("Pausable"))
			filter += "_Pausable";
		
		easing = Easing.easeFloat(0, 1, getPropertyFloat ("Delay"), EasingType.Linear, filter, RenderTimerType.UnityUpdate)
					.setOnEasingComplete( (Easing es) => {
						propagate("Propagate", true, null);
					});
		return false;
	}
	
	public override string stringInfo()
	{
		return "Delay: " + getPropertyFloat("Delay");	
	}
	
	public override void  reset()
	{
		if (easing != null)
			easing.clear();
	}
}
