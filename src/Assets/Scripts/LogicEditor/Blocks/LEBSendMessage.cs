/*
 * Sends a message with the configured type and data to the groups listed in CategoriesTag. The
 * sender ID is the ID of the game unit on this graph's engine object.
 */
using System;
using UnityEngine;

/**
 * dispatch a message through the game
 */
[Serializable]
public class LEBSendMessage : LEBlock {
	public LEBSendMessage () : base() {
	}
	
	public override void setup() {
		addProperty("CategoriesTag", LEBlockPropertyType.PTString);
		addProperty("MessageType", LEBlockPropertyType.PTString);
		addProperty("MessageData", LEBlockPropertyType.PTString);
	}
	
	
	public override bool onActivate() {
		int senderId = parentState.parentGraph.myEngine.GetComponent<GameUnitConnector>().gameUnit.getID();
		// CategoriesTag is split on commas without trimming, so "a, b" gives "a" and " b".
		MessageDispatcher.Self.sendMessageToGroup(senderId, getPropertyString("MessageType"), getPropertyString("MessageData"), getPropertyString("CategoriesTag").Split(new char[] {','}));
		
		return false;
	}	
	
	public override string stringInfo() {
		return "SendMessage: "+getPropertyString("MessageType");
	}
	
	public override void reset() {
	}
}
