/*
 * Message switch marked as a message catcher. It reacts only to messages whose type equals
 * MessageType, firing one OnMessage_N socket chosen by comparing the message's data string with
 * the MessageData_N properties. Count sets how many socket/property pairs exist; they are rebuilt
 * on init and when Count changes.
 */
using UnityEngine;

[System.Serializable]
public class LEBMessageSwitch : LEBlock 
{
    public int numSlots = 2;

    public LEBMessageSwitch() : base()  
    {
    }

    public override void setup()
	{
		addProperty("MessageType", LEBlockPropertyType.PTString);
		addProperty("DisableAfterReceive", LEBlockPropertyType.PTBool);
		addProperty("Count", LEBlockPropertyType.PTInt, numSlots);
		
		messageCatcher = true;
	}

	public override void init()
	{
		refreshSockets("OnMessage_", "Count");
		refreshProperties("MessageData_", "Count");
	}

	public override void onMessageReceived(MDMessage message)
	{
		string messageType = getPropertyString("MessageType");
		bool disableAfterReceive = getPropertyBool("DisableAfterReceive");
		numSlots = getPropertyInt("Count");
		
		if (messageType != message.messageType)
			return;
		
		
		// Slots are numbered from 1 and checked in order, and only the first hit fires. An empty
		// MessageData_N matches any data, so if slot 1 is empty, slot 2 is never reached.
		for(int cnt=1; cnt <= numSlots; cnt++)
		{
			string cnt_data = getPropertyString("MessageData_"+cnt);
            Debug.LogWarning("data: " + cnt_data);
            Debug.LogWarning("string: " + message.messageDataString);

			//empty value means that socket will be triggered
            if (cnt_data == string.Empty)
			{
				Debug.LogWarning("Propagate: OnMessage_" + cnt);
				
				propagate("OnMessage_" + cnt, disableAfterReceive);
				return;
			}

            if (cnt_data == message.messageDataString)
			{
				propagate("OnMessage_" + cnt, disableAfterReceive);
				return;
			}
		}
	}

	public override void onPropertyValueChange (string name)
	{
		if (name == "Count")
		{
			refreshSockets("OnMessage_", "Count");
			refreshProperties("MessageData_", "Count");
		}
	}


	public override string stringInfo()
	{
		return "SWC: " + getPropertyString("MessageType");	
	}
}
