/*
 * Spawn block. Activation looks up the child named DummyPoint under the engine object and creates
 * the GameUnitID unit at that child's position and rotation.
 */
using UnityEngine;

[System.Serializable]
public class LEBSpawnGameUnit : LEBlock 
{
    public LEBSpawnGameUnit() : base()  
    {
    }

	public override void setup()
	{
		addProperty("GameUnitID", LEBlockPropertyType.PTString);
		addProperty("DummyPoint", LEBlockPropertyType.PTString);
	}
	
	public override bool onActivate()
	{
		Transform dmy = parentState.parentGraph.myEngine.gameObject.transform.FindChild(getPropertyString("DummyPoint"));
		// Without such a child, nothing is spawned and nothing is logged.
		if (dmy != null)
			GameUnitFactory.instantiateGameUnit (getPropertyString("GameUnitID"), dmy.position, dmy.rotation);

		return false;
	}
	
	public override string stringInfo()
	{
		return "SpawnGU: " + getPropertyString("GameUnitID");
	}
	
	public override void  reset()
	{

	}

}
