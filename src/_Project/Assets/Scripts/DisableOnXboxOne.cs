/*
 * Deactivates its GameObject at Start on Xbox One builds.
 */
using UnityEngine;

public class DisableOnXboxOne : MonoBehaviour {

	void Start () {
		if (GameOptions.Self.getBuildPlatform () == GameOptions.BuildPlatform.XBOXONE) {
			gameObject.SetActive (false);
		}
	}

}
