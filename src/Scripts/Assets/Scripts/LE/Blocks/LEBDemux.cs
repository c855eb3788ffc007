/*
 * Demultiplexer block. On activation it compares the state's active parameter with each ValueN
 * property and propagates out of every ValueN socket whose value matches. Count sets how many
 * value/socket pairs exist. Only Value0 can change type, and its type is copied to all the others
 * whenever the properties are rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LEBDemux : LEBlock 
{
    public LEBDemux() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Count", LEBlockPropertyType.PTInt, 2);
		properties["Count"].canLinkVaraible = false;

		rebuildProperties();
	}
	
	void rebuildProperties()
	{
		LEBlockPropertyType v = LEBlockPropertyType.PTBool; //quando criado, usa o default
		if(properties.ContainsKey("Value0")) //se já existe um value0, usa o tipo dele
			v = properties["Value0"].propertyType;
			
		for (int cnt = 0; cnt < getPropertyInt("Count"); cnt++)
		{
			if (!properties.ContainsKey("Value"+cnt.ToString()))
				addProperty("Value"+cnt.ToString(), v);
			else
				properties["Value"+cnt.ToString()].propertyType = v;
				
			if (cnt == 0)
				properties["Value"+cnt.ToString()].canChangeType = true;
			
			if (!sockets.ContainsKey("Value"+cnt.ToString()))
				addSocket("Value"+cnt.ToString(), LESocketType.Multiple, null, LESocketMode.Out);
			else
				sockets["Value"+cnt.ToString()].valueType = LEBProperty.getPropertyType(v);
		}
		
		//remove exceeding properties
		for (int cnt = properties.Count-1, cnt2 = getPropertyInt("Count"); cnt2 < cnt; cnt2++)
		{
			// properties holds Count plus each ValueN, so its size minus one is the old value
			// count. Lowering Count from 4 to 2 removes Value2 and Value3 and disconnects their
			// sockets.
			properties.Remove("Value"+cnt2.ToString());
			sockets["Value"+cnt2.ToString()].disconnect();
			sockets.Remove("Value"+cnt2.ToString());
		}
	}
	
	public override bool onActivate()
	{
		object inValue = parentState.activeParam;
		
		for (int cnt = 0; cnt < getPropertyInt("Count"); cnt++)
		{
			object cntValue = getPropertyValue("Value"+cnt.ToString());
			// Both the runtime type names and the values must match. Several sockets fire when
			// several values equal the input.
			if (cntValue.GetType().ToString()  ==  inValue.GetType().ToString() && cntValue.Equals(inValue))
			{
				propagate ("Value"+cnt.ToString(), false, null);
			}
		}
		
        return false;
	}
	
	public override void onPropertyValueChange (string name)
	{
		// Count is clamped to at least 1 before rebuilding, on any property change.
		if (getPropertyInt("Count") < 1)
			properties["Count"].intValue = 1;
		
		rebuildProperties();
	}

	public override string stringInfo()
	{
		return "Demux";	
	}
	
	public override void  reset()
	{

	}
}
