/*
 * AND gate block. Each numbered In socket marks its slot in states as true when a signal arrives.
 * Activation fires "True" only once every slot is set, and "False" otherwise. The "Inputs"
 * property sets how many input sockets exist; init and every change to it rebuild the sockets and
 * states, and reset clears the slots.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LEBAnd : LEBlock 
{
    [System.NonSerialized]
    public bool[] states;

    public int numInput = 2;

    public LEBAnd() : base()  
    {
    }

    public override void setup()
	{
		addSocket("True", LESocketType.Multiple, null, LESocketMode.Out);
		addSocket("False", LESocketType.Multiple, null, LESocketMode.Out);
		
		addProperty("Inputs", LEBlockPropertyType.PTInt, numInput);
		properties["Inputs"].canLinkVaraible = false;
		addProperty("PropagateOnInput", LEBlockPropertyType.PTBool);
	}
	
	public override void init()
	{
		refreshSockets();
	}
	
	void refreshSockets()
	{
		numInput = getPropertyInt("Inputs");
		// Reallocating the array drops every mark already received, so changing the input count
		// also clears the gate.
		states = new bool[numInput];
		
		// Sockets hold True and False plus the inputs, so sockets.Count-2 is the current input
		// count. Shrinking from 4 inputs to 2 removes sockets "2" and "3"; growing back to 3
		// re-adds "2".
		List<LESocket> rs = new List<LESocket>();
		//remover sockets
		for (int cnt = numInput; cnt < (sockets.Count-2); cnt++)
		{
			rs.Add(sockets[cnt.ToString()]);
		}
		
		foreach(LESocket sock in rs)
		{
			sock.disconnect();
			sockets.Remove(sock.name);
		}
		
		//add sockets
		for (int cnt=sockets.Count-2; cnt < numInput; cnt++)
		{
			addSocket(cnt.ToString(), LESocketType.Multiple, null, LESocketMode.In);
		}
	}

    public override bool onActivate()
    {
		// With zero inputs the loop never runs, so "True" fires.
		for (int cnt = 0; cnt < states.Length; cnt++)
			if (states[cnt] == false)
			{
				propagate("False", false, null);
				return false;
			}
	
		propagate("True", false, null);
        return false;
    }
    
    public override void onInputSocket(string name, object value)
    {
		// Input sockets are named by their index, so the name selects the slot; the incoming value
		// itself is ignored.
		states[int.Parse(name)]=true;
		if (getPropertyBool("PropagateOnInput"))
			onActivate();
    }

	public override string stringInfo()
	{
		return "And";	
	}
	
	public override void  reset()
	{
		for (int cnt=0; cnt < states.Length; cnt++)
			states[cnt]=false;
	}
	
	public override void onPropertyValueChange (string name)
	{
		if (name == "Inputs")
			refreshSockets();
	}

}
