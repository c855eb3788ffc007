/*
 * Block that adds or removes a game unit's CharacterController as a camera tracking target, chosen
 * by Toggle, optionally applied immediately.
 */
using UnityEngine;

[System.Serializable]
public class LEBManageCameraTargets : LEBlock
{
	public LEBManageCameraTargets() : base() {}

	override public void setup()
	{
		addProperty("Toggle", LEBlockPropertyType.PTBool);
		addProperty("Target", LEBlockPropertyType.PTGameUnit);
        addProperty("Immediate", LEBlockPropertyType.PTBool);
    }

	override public bool onActivate()
	{

		GameUnit targetGameUnit = getPropertyGameUnit ("Target");
		
		if(targetGameUnit == null)
		{	
			// Without a Target, the block falls back to the game unit of the engine that owns its
			// state. A missing unit, or one with the LogicEngineDummy id, counts as no target.
			targetGameUnit = ((GameUnitConnector)(object)parentState.parentGraph.myEngine).gameUnit;
			
			if(targetGameUnit == null || targetGameUnit.gameUnitID == "LogicEngineDummy")
			{
				Debug.LogError("Cannot find a valid gameunit to lock onto");
				return false;
			}
		}
		CharacterController trackingTarget = targetGameUnit.gameObject.GetComponent<CharacterController>();
		if(trackingTarget == null)
		{
			Debug.LogError("Cannot find a charController to lock onto");
			return false;
		}
		
		if (getPropertyBool("Toggle"))
		{
			CameraController.Self.AddTrackingTarget(trackingTarget, getPropertyBool("Immediate"));
		}
		else
		{
			CameraController.Self.RemoveTrackingTarget(trackingTarget, getPropertyBool("Immediate"));
		}
		return false;
	}
	
	public override string stringInfo()
	{
		return "Toggle Camera Target";
	}
	
	public override void reset()
	{
	}
}
