/*
 * Pass-through block. Activation propagates through its "Propagate" socket without a value,
 * handing the DisableOnTrigger setting to propagate.
 */
using UnityEngine;

[System.Serializable]
public class LEBPropagate : LEBlock 
{
	public int myID;
	
	public static int delayID = 0;
	
	
	public LEBPropagate() : base()  
	{
		
	}
	
    public override void setup()
	{
		addProperty("DisableOnTrigger", LEBlockPropertyType.PTBool);
		addSocket("Propagate", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	public override bool onActivate()
	{
		propagate ("Propagate", getPropertyBool("DisableOnTrigger"));
		return false;
	}
	
	public override string stringInfo()
	{
		return "Propagate";	
	}
	
	public override void  reset()
	{
	}
}
