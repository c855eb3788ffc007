/*
 * Signal demultiplexer owned by a game unit. On activation it compares the Pilot property with
 * each ValueN and propagates through OutN for every match. Pilot and all values share Value0's
 * type. Count, kept at least 2, sets how many value properties and Out sockets exist, and changes
 * to Count or Value0 rebuild them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LEBDemuxSignal : LEBlockGameUnitOwned 
{
    public LEBDemuxSignal() : base()  
    {
    }

    public override void setup()
	{
		addProperty("Pilot", LEBlockPropertyType.PTString);
		
		addProperty("Count", LEBlockPropertyType.PTInt, 2);
		properties["Count"].canLinkVaraible = false;
		
		rebuildProperties();
	}
	
	void rebuildProperties()
	{
		LEBlockPropertyType v = LEBlockPropertyType.PTBool; //quando criado, usa o default
		if(properties.ContainsKey("Value0")) //se já existe um value0, usa o tipo dele
			v = properties["Value0"].propertyType;
			
		// Pilot follows Value0's type, so it is compared against values of the same kind.
		properties["Pilot"].propertyType = v;

		for (int cnt = 0; cnt < getPropertyInt("Count"); cnt++)
		{
			if (!properties.ContainsKey("Value"+cnt.ToString()))
				addProperty("Value"+cnt.ToString(), v);
			else
				properties["Value"+cnt.ToString()].propertyType = v;
				
			if (!sockets.ContainsKey("Out"+cnt.ToString()))
				addSocket("Out"+cnt.ToString(), LESocketType.Multiple, null, LESocketMode.Out);
				
			if (cnt == 0)
				properties["Value"+cnt.ToString()].canChangeType = true;
		}
		
		//remove exceeding properties
		int max = properties.Count-1;
		for (int cnt2 = getPropertyInt("Count"); cnt2 < max; cnt2++)
		{
			properties.Remove("Value"+cnt2.ToString());
		}
		
		//remove unused sockets
		for (int cnt2 = getPropertyInt("Count"); cnt2 < max; cnt2++)
		{
			sockets.Remove("Out"+cnt2.ToString());
		}
	}
	
	public override bool onActivate()
	{
		// The owner is read before any property value is fetched.
		readGameUnitOwnerFromMessage();
		
		object inValue = getPropertyValue ("Pilot");
		
		for (int cnt = 0; cnt < getPropertyInt("Count"); cnt++)
		{
			// Every index whose value equals Pilot fires, not just the first.
			if (getPropertyValue ("Value"+cnt.ToString()).Equals(inValue))
			{
				propagate ("Out"+cnt.ToString(), false, null);
			}
		}
		
        return false;
	}
	
	public override void onPropertyValueChange (string name)
	{
		if (name == "Count" || name == "Value0") 
		{
			if (getPropertyInt("Count") < 2)
				properties["Count"].intValue = 2;
		
			rebuildProperties();
		}
	}

	public override string stringInfo()
	{
		return "Signal Demixer";	
	}
	
	public override void  reset()
	{

	}
}
