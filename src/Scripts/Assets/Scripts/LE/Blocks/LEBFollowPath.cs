/*
 * Path-following block. Activation finds the spline registered under SplineName and resolves the
 * start and end nodes. It then eases the Target game unit, or the graph's own object, along the
 * path over Time seconds and propagates through "End" when done. Any failed lookup logs an error
 * and stops without propagating.
 */
using UnityEngine;

[System.Serializable]
public class LEBFollowPath : LEBlock 
{
    public LEBFollowPath() : base()  
    {
    }

	public override void setup()
	{
		addProperty("Target", LEBlockPropertyType.PTGameUnit);
		addProperty("SplineName", LEBlockPropertyType.PTString);
		addProperty("Time", LEBlockPropertyType.PTFloat);
		addProperty("StartNode", LEBlockPropertyType.PTFloat);
		addProperty("EndNode", LEBlockPropertyType.PTFloat);
		addProperty("AlignWithSpeed", LEBlockPropertyType.PTBool);
		
		addSocket("End", LESocketType.Multiple, null, LESocketMode.Out);
	}

	public override bool onActivate()
	{
		GameUnitConnector conn = SceneManager.Self.getRegisteredGameUnit( getPropertyString("SplineName"), "spline");
		if (conn == null)
		{
			Debug.LogError("connector not found: " + getPropertyString("SplineName"));
			return false;
		}
		
		PathScript pathscript = conn.GetComponent<PathScript>();
		if (pathscript == null)
		{
			Debug.LogError("PathScript not found: " + getPropertyString("SplineName"));
			return false;
		}
		
		// Negative nodes count back from the end. With path.Count 10, StartNode -2 becomes 6, and
		// any start below 1 is raised to 1. An EndNode still below 1, including 0, becomes
		// path.Count-2, here 8.
		float StartNode = getPropertyFloat ("StartNode");
		float EndNode = getPropertyFloat ("EndNode");
		
		if (StartNode < 0)
			StartNode = pathscript.path.Count -2 + StartNode;
		
		if (StartNode < 1)
			StartNode = 1;
			
		if (EndNode < 0)
			EndNode = pathscript.path.Count -2 + EndNode;
		
		if (EndNode < 1)
			EndNode = pathscript.path.Count-2;
			
		float time = getPropertyFloat ("Time");
		// A zero or negative time is replaced by a tiny positive one, so the ease still runs and
		// finishes almost at once.
		if (time <= 0)
			time = 0.0001f;
		
		Transform target = parentState.parentGraph.myEngine.gameObject.transform;
		// An empty Target moves the block's own engine object; a named target that cannot be
		// resolved aborts the block.
		if (properties.ContainsKey("Target") && properties["Target"].stringValue != string.Empty)
		{
			GameUnit gu = getPropertyGameUnit ("Target");
			if (gu != null)
				target = gu.gameObject.transform;
			else
			{
				Debug.LogError("GameUnit not found: " + properties["Target"].stringValue);
				return false;
			} 
		}
		
		Easing.easePath (target, pathscript , time, "FollowPath", RenderTimerType.UnityUpdate)
			.alignPathWithSpeed (getPropertyBool("AlignWithSpeed"))
			.pathStartEndNodes(StartNode, EndNode)
				.setOnEasingComplete( (Easing es) => {
					propagate ("End", true, null);
				});

		return false;
	}
	
	public override string stringInfo()
	{
		return "FollowPath: " + getPropertyString("SplineName");
	}
	
	public override void  reset()
	{

	}
	
	public override string getDescription()
	{
		return "follow a spline: StartNode/EndNode=0 ignore the property, >=1 node fom start, <0 node from end";
	}
}
