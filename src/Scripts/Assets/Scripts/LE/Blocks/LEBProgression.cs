/*
 * Step counter. Each activation advances pos and, if DriveIntStat names a local graph variable,
 * writes pos into it. It propagates "Stepping" until pos reaches Steps, then fires "LastStep" and
 * restarts at zero.
 */
using UnityEngine;

[System.Serializable]
public class LEBProgression : LEBlock 
{
	public int pos;
	
    public LEBProgression() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Steps", LEBlockPropertyType.PTInt, 1);
		addProperty("DriveIntStat", LEBlockPropertyType.PTString);
		addSocket("Stepping", LESocketType.Multiple, null, LESocketMode.Out);
		addSocket("LastStep", LESocketType.Multiple, null, LESocketMode.Out);
	}
	
	
	
	public override string stringInfo()
	{
		return "Progression";	
	}
	
    public override bool onActivate()
    {
		pos++;
		
		//increment value
		string prop = getPropertyString("DriveIntStat");
		if (!prop.IsNullOrEmpty())
		{
			LEBProperty progression = getProperty(prop);
			if (progression != null)
				progression.setValue(pos);
		}
		
		// With Steps 3, activations give pos 1 and 2 ("Stepping"), then 3 ("LastStep") and a reset
		// to 0; the variable receives 3 before the reset.
		if (pos >= getPropertyInt("Steps"))
		{	
			//fire off and reset
			pos = 0; //reset
			propagate("LastStep", false, null);
		}
		else	
			propagate("Stepping", false, null);
		
        return false;
    }
	
	/// <summary>
	/// Finds the element by name in the parent graph and returns its "Value" property; a missing
	/// name is logged and returns null, which onActivate skips.
	/// </summary>
	LEBProperty getProperty(string name)
	{
		if( !parentState.parentGraph.graphElements.ContainsKey(name) )
		{
			UnityEngine.Debug.LogError("Graph element not found: " + name);
			return null;
		}
		LEGraphElement ge = parentState.parentGraph.graphElements[name];
		if (ge.GetType() != typeof(LEVLocal))
			UnityEngine.Debug.LogError("Element type incompatible: " + name);
			
		return ((LEVLocal)ge).properties["Value"];
	}
}
