/*
 * Editor-configurable block holding a Player number (default 1); activating it does no work and
 * propagates nothing.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBBecameSpawnPoint : LEBlock {
	public LEBBecameSpawnPoint() : base() {}
	public override void setup() {
		addProperty("Player", LEBlockPropertyType.PTInt,1);
	}
	public override bool onActivate() {
		return false;
	}
	public override string stringInfo() {
		return "Became spawn point";
	}
	public override void reset () {}
}
