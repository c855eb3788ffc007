/*
 * Logic block that routes flow by difficulty: it turns the current full difficulty level into text
 * and propagates on the socket with that name, one of "0" to "6".
 */
using UnityEngine;
using System;

[Serializable]
public class LEBGetDifficultyLevel : LEBlock {
	public LEBGetDifficultyLevel() : base() {}
	public override void setup() {
		addSocket("0",LESocketType.Multiple);
		addSocket("1",LESocketType.Multiple);
		addSocket("2",LESocketType.Multiple);
		addSocket("3",LESocketType.Multiple);
		addSocket("4",LESocketType.Multiple);
		addSocket("5",LESocketType.Multiple);
		addSocket("6",LESocketType.Multiple);
	}
	public override bool onActivate() {
		propagate(BelsalorGameplay.getCurrentFullDifficultyLevel().ToString());
		return false;
	}
	public override string stringInfo() {
		return "Get Difficulty Level";
	}
	public override void reset () {}
}
