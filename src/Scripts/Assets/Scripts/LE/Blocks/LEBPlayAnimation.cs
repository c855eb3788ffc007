/*
 * Animation block. Activation plays the clip named by the Animation property on the Animation
 * component of the graph's engine object.
 */
using UnityEngine;

[System.Serializable]
public class LEBPlayAnimation : LEBlock 
{
    public LEBPlayAnimation() : base()  
    {
    }

	public override void setup()
	{
		addProperty("Animation", LEBlockPropertyType.PTString);
	}
	
	public override bool onActivate()
	{
		// Requires an engine object that carries an Animation component.
		parentState.parentGraph.myEngine.gameObject.GetComponent<Animation>().Play(getPropertyString("Animation"));
		return false;
	}
	
	public override string stringInfo()
	{
		return "PlayAnimation: " + getPropertyString("Animation");
	}
	
	public override void  reset()
	{

	}

}
