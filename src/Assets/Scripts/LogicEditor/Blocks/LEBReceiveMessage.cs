/*
 * Filters incoming messages by type and data and forwards the matching ones on OnMessage,
 * optionally disabling itself afterwards. Messages come in through onMessageReceived or, when
 * UseSocketMessage is set, from the state's active parameter on activation.
 */
using System;

/**
 * This block is the communication endpoint of this framewoekr
 */ 
[Serializable]
public class LEBReceiveMessage : LEBlock {
	public LEBReceiveMessage () : base() {
	}
	
	public override void setup() {
		addProperty("MessageType", LEBlockPropertyType.PTString);
		addProperty("MessageData", LEBlockPropertyType.PTString);
		addProperty("DisableAfterReceive", LEBlockPropertyType.PTBool);
		addProperty("UseSocketMessage", LEBlockPropertyType.PTBool);
		addSocket("OnMessage", LESocketType.Multiple, typeof(MDMessage), LESocketMode.Out);
		messageCatcher = true;
	}
	
	
	/**
	 * OnActivate: handle the message received through the socket, if enabled
	 */
	public override bool onActivate() {				
		// Only an exact MDMessage passes; an instance of a subclass fails the GetType comparison.
		if (getPropertyBool("UseSocketMessage") && parentState.activeParam != null && parentState.activeParam.GetType() == typeof(MDMessage)) {
			onMessageReceived((MDMessage)parentState.activeParam);
		}
		
		return false;
	}
	
	public override void onMessageReceived(MDMessage message) {
		string desiredType = getPropertyString("MessageType");
		string desiredData = getPropertyString("MessageData");
		bool disableAfterReceive = getPropertyBool("DisableAfterReceive");
		
		// Empty filters match every message. A type with empty data matches any data of that type.
		// A data filter with an empty type matches only messages whose type is empty and whose
		// data equals it.
		if (desiredType == String.Empty && desiredData == String.Empty) {
			propagate("OnMessage", disableAfterReceive, message);
		} else if (desiredType == message.messageType && desiredData == String.Empty) {
			propagate("OnMessage", disableAfterReceive, message);			
		} else if (desiredType == message.messageType && desiredData == message.messageDataString) {
			propagate("OnMessage", disableAfterReceive, message);
		}
	}
	
	
	
	public override string stringInfo() {
		return "MSG: " + getPropertyString("MessageType")+"\n"+getPropertyString("MessageData");
	}
}
