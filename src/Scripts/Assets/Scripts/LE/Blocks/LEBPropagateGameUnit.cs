/*
 * Game-unit-emitting block. Activation propagates the GameUnit resolved from the Value property
 * through the GameUnit-typed "Propagate" socket, handing DisableOnTrigger to propagate.
 */
using UnityEngine;

[System.Serializable]
public class LEBPropagateGameUnit : LEBlock 
{
	public int myID;
	
	public static int delayID = 0;
	
	
	public LEBPropagateGameUnit() : base()  
	{
		
	}
	
    public override void setup()
	{
		addProperty("DisableOnTrigger", LEBlockPropertyType.PTBool);
		addProperty("Value", LEBlockPropertyType.PTGameUnit);
		addSocket("Propagate", LESocketType.Multiple, typeof(GameUnit),LESocketMode.Out);
	}
	
	public override bool onActivate()
	{
		propagate ("Propagate", getPropertyBool("DisableOnTrigger"), getPropertyGameUnit("Value"));
		return false;
	}
	
	public override string stringInfo()
	{
		GameUnit gu = getPropertyGameUnit("Value");
		// An unresolved Value shows as "Unassigned" instead of reading gameUnitID from null.
		if (gu == null)
			return "GU: Unassigned";
		
		return "GU: " + gu.gameUnitID;
	}
	
	public override void  reset()
	{
	}
}
