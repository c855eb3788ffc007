/*
 * Logic block that ignores activation and propagates isClear whenever it receives a ROOM_IS_CLEAR
 * message.
 */
using System;

[Serializable]
public class LEBRoomIsClear : LEBlock {
	public LEBRoomIsClear() : base() {}
	
	public override void setup() {
		addSocket("isClear",LESocketType.Multiple);
	}
	public override bool onActivate() {
		return false;
	}
	public override void onMessageReceived(MDMessage message) {
		if(message.messageType == "ROOM_IS_CLEAR") {
			propagate("isClear");
		}
	}
	public override string stringInfo() {
		return "Room is clear";
	}
	public override void reset () {}
}
