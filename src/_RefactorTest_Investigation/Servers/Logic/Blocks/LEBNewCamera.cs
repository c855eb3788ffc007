/*
 * Block that clones the main camera's GameObject, disables the clone's Camera component and
 * registers the clone's transform under Name.
 */
using UnityEngine;

[System.Serializable]
public class LEBNewCamera : LEBlock
{
	public LEBNewCamera() : base() {}
	
	override public void setup()
	{
		addProperty("Name", LEBlockPropertyType.PTString);
	}

	override public bool onActivate()
	{
		// A main camera must exist in the scene.
		GameObject newCamera = GameObject.Instantiate(Camera.main.gameObject) as GameObject;
		newCamera.GetComponent<Camera>().enabled = false;
		CameraManager.Self.addCamera(getPropertyString("Name"), newCamera.transform);
		return false;
	}
	
	public override string stringInfo()
	{
		return "NewCamera: " + getPropertyString("Name");
	}
	
	public override void reset()
	{
	}
}
