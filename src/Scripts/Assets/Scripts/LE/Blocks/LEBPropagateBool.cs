/*
 * Constant-emitting block. Activation propagates the Value property as a bool through the
 * bool-typed "Propagate" socket, handing DisableOnTrigger to propagate; its summary shows the
 * value.
 */
using UnityEngine;

[System.Serializable]
public class LEBPropagateBool : LEBlock 
{
	public int myID;
	
	public static int delayID = 0;
	
	
	public LEBPropagateBool() : base()  
	{
		
	}
	
    public override void setup()
	{
		addProperty("DisableOnTrigger", LEBlockPropertyType.PTBool);
		addProperty("Value", LEBlockPropertyType.PTBool);
		addSocket("Propagate", LESocketType.Multiple, typeof(bool),LESocketMode.Out);
	}
	
	public override bool onActivate()
	{
		propagate ("Propagate", getPropertyBool("DisableOnTrigger"), getPropertyBool("Value"));
		return false;
	}
	
	public override string stringInfo()
	{
		return "PropagateBool: " + getPropertyBool("Value");	
	}
	
	public override void  reset()
	{
	}
}
