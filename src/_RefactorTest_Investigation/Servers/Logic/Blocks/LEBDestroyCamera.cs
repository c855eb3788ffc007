/*
 * Block that removes the camera registered with CameraManager under the Name property.
 */
using UnityEngine;

[System.Serializable]
public class LEBDestroyCamera : LEBlock
{
	public LEBDestroyCamera() : base() {}
	
	override public void setup()
	{
		addProperty("Name", LEBlockPropertyType.PTString);
	}

	override public bool onActivate()
	{
		CameraManager.Self.deleteCamera(getPropertyString("Name"));
		return false;
	}
	
	public override string stringInfo()
	{
		return "DestroyCamera: " + getPropertyString("Name");
	}
	
	public override void reset()
	{
	}
}
