/*
 * Move block. Activation finds the child named Child under the engine object and eases it linearly
 * in local space by the Direction offset over Time seconds.
 */
using UnityEngine;

[System.Serializable]
public class LEBTranslatePosition : LEBlock 
{
    public LEBTranslatePosition() : base()  
    {
    }

	public override void setup()
	{
		addProperty("Direction", LEBlockPropertyType.PTVector3);
		addProperty("Child", LEBlockPropertyType.PTString);
		addProperty("Time", LEBlockPropertyType.PTFloat);
	}
	
	public override bool onActivate()
	{
		Transform child = parentState.parentGraph.myEngine.gameObject.transform.Find(getPropertyString("Child"));
		// The target is taken from the local position at activation, so Direction (0,1,0) moves
		// the child one unit up from wherever it is then. A missing child is skipped silently.
		if (child != null)
			Easing.easeToPosition (child, child.transform.localPosition, child.transform.localPosition + getPropertyVector3("Direction"), getPropertyFloat("Time"), EasingType.Linear, Space.Self, RenderTimerType.UnityUpdate);

		
		return false;
	}
	
	public override string stringInfo()
	{
		return "TranslatePosition " + getPropertyString("Child");
	}
	
	public override void  reset()
	{

	}

}
