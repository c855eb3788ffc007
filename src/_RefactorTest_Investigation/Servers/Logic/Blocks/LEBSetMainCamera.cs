/*
 * Block that switches CameraManager's main camera to the one registered under Name.
 */
using UnityEngine;

[System.Serializable]
public class LEBSetMainCamera : LEBlock
{
	public LEBSetMainCamera() : base() {}
	
	override public void setup()
	{
		addProperty("Name", LEBlockPropertyType.PTString);
	}

	override public bool onActivate()
	{
		CameraManager.Self.setMainCamera(getPropertyString("Name"));
		return false;
	}
	
	public override string stringInfo()
	{
		return "SetMainCamera: " + getPropertyString("Name");
	}
	
	public override void reset()
	{
	}
}
