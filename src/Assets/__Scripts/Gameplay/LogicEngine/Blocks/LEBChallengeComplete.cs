/*
 * Logic block that ends a challenge: it pauses gameplay and fades the camera to white over one
 * second. Only when the fade finishes does it pass the configured next level, spawn code and depth
 * to the active challenge gameplay.
 */
using UnityEngine;
using System;

[Serializable]
public class LEBChallengeComplete : LEBlock {
	public LEBChallengeComplete() : base() {}
	public override void setup() {
		addProperty("NextLevel", LEBlockPropertyType.PTString, string.Empty);
		addProperty("NextSpawnCode", LEBlockPropertyType.PTString, string.Empty);
		addProperty("Depth", LEBlockPropertyType.PTInt, 0);
	}
	public override bool onActivate() {
		GamePlayManager.gamePaused = true;
		EvilCameraManager.Self.FadeOutColor(Color.white,1f,EasingType.Linear).setOnEasingComplete(delegate(Easing es) {
			// The gameplay instance is looked up when the fade ends, not at activation, so only
			// its presence at that moment matters.
			if(ChallengeGameplay.Self == null) {
				Debug.LogError("Unable to complete challenge: missing gameplay");
				return;
			}
			ChallengeGameplay.Self.challengeComplete(true,getPropertyString("NextLevel"),getPropertyString("NextSpawnCode"),getPropertyInt("Depth"));
		});
		return false;
	}
	public override string stringInfo() {
		return "Challenge complete";
	}
	public override void reset () {}
}
