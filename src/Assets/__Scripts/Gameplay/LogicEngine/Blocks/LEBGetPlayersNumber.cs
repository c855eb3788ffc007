/*
 * Logic block that propagates on the socket named by the current player count, with sockets "1" to
 * "4".
 */
using UnityEngine;
using System;

[Serializable]
public class LEBGetPlayersNumber : LEBlock {
	public LEBGetPlayersNumber() : base() {}
	public override void setup() {
		addSocket("1",LESocketType.Multiple);
		addSocket("2",LESocketType.Multiple);
		addSocket("3",LESocketType.Multiple);
		addSocket("4",LESocketType.Multiple);
	}
	public override bool onActivate() {
		// The count's text form must match a socket name exactly.
		propagate(BelsalorGameplay.Self.getPlayersNumber().ToString());
		return false;
	}
	public override string stringInfo() {
		return "Get Players Number";
	}
	public override void reset () {}
}
