/*
 * Deactivates its GameObject at Start on PS4 builds.
 */
using UnityEngine;

public class DisableOnPS4 : MonoBehaviour {

	void Start () {
		if (GameOptions.Self.getBuildPlatform () == GameOptions.BuildPlatform.PS4) {
			gameObject.SetActive (false);
		}
	}

}
