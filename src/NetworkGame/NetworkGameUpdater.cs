/*
 * Drains the NetworkGame send queue once per frame.
 */
using UnityEngine;

public class NetworkGameUpdater : MonoBehaviour {
	NetworkGame ng;
	void Start() {
		ng = GetComponent<NetworkGame>();
	}
	void Update () {
		ng.updateMessageQeueue();
	}
}
