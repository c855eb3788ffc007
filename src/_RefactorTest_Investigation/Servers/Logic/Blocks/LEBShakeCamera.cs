/*
 * Block that shakes the game camera for Time using a named class and fires End when the shake
 * completes. If shakeCamera returns null, End never fires.
 */
using UnityEngine;

[System.Serializable]
public class LEBShakeCamera : LEBlock
{
	public LEBShakeCamera() : base() {}
	
	override public void setup()
	{
		addProperty("Time", LEBlockPropertyType.PTFloat);
		
		addProperty("Class", LEBlockPropertyType.PTString);
		addSocket("End", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	override public bool onActivate()
	{
		string shakeClassStr = getPropertyString("Class");
		ShakeClass shakeClass = ShakeClass.Normal;
		// Unknown class names keep the Normal default.
		switch(shakeClassStr)
		{
		case "Normal":
			shakeClass = ShakeClass.Normal;
			break;
		case "Buzz":
			shakeClass = ShakeClass.Buzz;
			break;
		case "Huge":
			shakeClass = ShakeClass.Huge;
			break;
		}

        Easing shake = CameraController.Self.shakeCamera(getPropertyFloat("Time"), shakeClass);
        if(shake != null)
            shake.setOnEasingComplete(es => {
                this.propagate("End", true);
            });
		return false;
	}
	
	public override string stringInfo()
	{
		return "Shake Game Camera: ";
	}
	
	public override void reset()
	{
	}

	/// <summary>
	/// Offers the same three names that the switch in onActivate recognises.
	/// </summary>
	public override string[] getPropertyOptions(string name)
	{
		if(name == "Class")
			return new string[] { "Normal", "Buzz", "Huge" };
		return null;
	}
}
