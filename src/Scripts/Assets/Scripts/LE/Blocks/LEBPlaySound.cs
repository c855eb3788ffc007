/*
 * Sound block. Activation loads the AudioClip at the Sound path from Resources and plays it once
 * at the engine object's current position through AudioSource.PlayClipAtPoint.
 */
using UnityEngine;

[System.Serializable]
public class LEBPlaySound : LEBlock 
{
    public LEBPlaySound() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Sound", LEBlockPropertyType.PTString);
	}
	
    public override bool onActivate()
    {
		Vector3 pos = parentState.parentGraph.myEngine.transform.position;
		AudioSource.PlayClipAtPoint((AudioClip)Resources.Load(getPropertyString("Sound")), pos);
        return false;
    }


	public override string stringInfo()
	{
		return "PlaySound: " + getPropertyString("Sound");	
	}
	
	public override void  reset()
	{

	}
}
