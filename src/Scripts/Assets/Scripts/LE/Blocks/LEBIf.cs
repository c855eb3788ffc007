/*
 * Equality block owned by a game unit. Activation propagates "True" when every ValueN equals
 * Value0, and "False" at the first one that differs. All values share Value0's type. Count, kept
 * at least 2, sets how many values exist, and changes to Count or Value0 rebuild them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LEBIf : LEBlockGameUnitOwned 
{
    public LEBIf() : base()  
    {
    }

    public override void setup()
	{
		addSocket("True", LESocketType.Multiple, null, LESocketMode.Out);
		addSocket("False", LESocketType.Multiple, null, LESocketMode.Out);
		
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
		}
		
		//remove exceeding properties
		for (int cnt = properties.Count-1, cnt2 = getPropertyInt("Count"); cnt2 < cnt; cnt2++)
		{
			// properties holds Count and each ValueN, so the loop bound is the old value count.
			// Lowering Count from 4 to 2 removes Value2 and Value3.
			properties.Remove("Value"+cnt2.ToString());
		}
	}
	
	public override bool onActivate()
	{
		readGameUnitOwnerFromMessage();
		
		object inValue = getPropertyValue ("Value0");
		
		for (int cnt = 1; cnt < getPropertyInt("Count"); cnt++)
		{
			// For example, with Count 3 and values 5, 5, 7, Value1 passes and Value2 sends
			// "False".
			if (!getPropertyValue ("Value"+cnt.ToString()).Equals(inValue))
			{
				propagate ("False", false, null);
				return false;
			}
		}
		
		propagate ("True", false, null);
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
		return "IF";	
	}
	
	public override void  reset()
	{

	}
}
