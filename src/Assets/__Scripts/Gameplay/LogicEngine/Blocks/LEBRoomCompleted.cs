/*
 * Logic block that marks a room completed and opens the door of every link that has one.
 */
using System;

[Serializable]
public class LEBRoomCompleted : LEBlock {
	public LEBRoomCompleted() : base() {}
	
	public override void setup() {
	}
	
	public override bool onActivate() {
		RoomBehaviour rb;
		// A character engine uses its spawn room; any other engine takes the first RoomBehaviour
		// found under its transform's parent.
		CharacterController c = parentState.parentGraph.myEngine.GetComponent<CharacterController>();
		if(c != null) {
			rb = c.spawnRoom;
		}
		else {
			rb = parentState.parentGraph.myEngine.transform.parent.gameObject.GetComponentInChildren<RoomBehaviour>();
		}
		rb.roomCompleted();
		
		foreach(RoomBehaviour.Link l in rb.links) {
			if(l.door != null)
				l.door.openDoor();
		}
		
		return false;
	}
	
	public override string stringInfo() {
		return "Room completed";
	}
	public override void reset () {}
}
