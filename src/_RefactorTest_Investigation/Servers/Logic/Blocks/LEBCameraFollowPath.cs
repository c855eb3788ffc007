/*
 * Block that makes a named camera follow a registered spline's path over Time, optionally aligned
 * with speed, and fires End when the motion completes.
 */
using UnityEngine;

[System.Serializable]
public class LEBCameraFollowPath : LEBlock
{
	public LEBCameraFollowPath() : base() {}
	
	override public void setup()
	{
		addProperty("Name", LEBlockPropertyType.PTString);
		addProperty("SplineName", LEBlockPropertyType.PTString);
		addProperty("Time", LEBlockPropertyType.PTFloat);
		addProperty("AlignWithSpeed", LEBlockPropertyType.PTBool);
		addProperty("StartNode", LEBlockPropertyType.PTFloat);
		addProperty("EndNode", LEBlockPropertyType.PTFloat);
		addSocket("End", LESocketType.Multiple, null, LESocketMode.Out);
	}

	override public bool onActivate()
	{
		GameUnitConnector spline = SceneManager.Self.getRegisteredGameUnit(getPropertyString("SplineName"), "spline");
		if(spline == null)
		{
			Debug.LogError("connector not found: " + getPropertyString("SplineName"));
			return false;
		}

		PathScript pathScript = spline.GetComponent<PathScript>();

		if(pathScript == null)
		{
			Debug.LogError("PathScript not found: " + getPropertyString("SplineName"));
			return false;
		}

		float startNode = getPropertyFloat("StartNode");
		float endNode = getPropertyFloat("EndNode");

		// Negative node values count back from Count - 2, and anything below 1 is raised. Example
		// with 10 path entries: StartNode -1 gives 7 and StartNode 0 gives 1, while EndNode -2
		// gives 6 and EndNode 0 gives 8.
		if(startNode < 0) startNode = pathScript.path.Count - 2 + startNode;
		if(startNode < 1) startNode = 1;
		if(endNode < 0) endNode = pathScript.path.Count - 2 + endNode;
		if(endNode < 1) endNode = pathScript.path.Count - 2;

        // If followPath returns null, End is never fired.
        Easing follow = CameraManager.Self.followPath(getPropertyString("Name"), pathScript, getPropertyFloat("Time"), getPropertyBool("AlignWithSpeed"));
        if (follow != null)
        {
            follow.pathStartEndNodes(startNode, endNode);
            follow.setOnEasingComplete(es => {
                this.propagate("End", true);
                return;
            });
            
		}

		// Returns false so the state goes on to activate the blocks after this one.
		return false;
	}
	
	public override string stringInfo()
	{
		return "CameraFollowPath: " + getPropertyString("Name");
	}
	
	public override void reset()
	{
	}
}
