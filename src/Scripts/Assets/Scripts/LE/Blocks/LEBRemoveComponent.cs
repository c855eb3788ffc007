/*
 * Removal block. When activated, it removes one component, found by type name, from the graph's
 * engine object.
 */
using UnityEngine;

[System.Serializable]
public class LEBRemoveComponent : LEBlock 
{
    public LEBRemoveComponent() : base()  
    {
    }

	public override void setup()
	{
		addProperty("ComponentName", LEBlockPropertyType.PTString);
	}
	
	public override bool onActivate()
	{
		string component = getPropertyString("ComponentName");
		
		Component cmp = parentState.parentGraph.myEngine.gameObject.GetComponent(component);
		if (cmp != null)
			Component.DestroyImmediate(cmp);

		return false;
	}
	
	public override string stringInfo()
	{
		return "RemCompo: " + getPropertyString("ComponentName");
	}
	
	public override void  reset()
	{

	}

}
