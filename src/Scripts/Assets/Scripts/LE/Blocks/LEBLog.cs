/*
 * Logging block. Each activation writes the Message property to the Unity console, and its summary
 * shows the message after "L: ".
 */
using UnityEngine;


[System.Serializable]
public class LEBLog : LEBlock 
{
    public LEBLog() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Message", LEBlockPropertyType.PTString);
	}
	
    public override bool onActivate()
    {
        Debug.Log (getPropertyString("Message"));
        return false;
    }


	public override string stringInfo()
	{
		return "L: " + getPropertyString("Message");	
	}
}
