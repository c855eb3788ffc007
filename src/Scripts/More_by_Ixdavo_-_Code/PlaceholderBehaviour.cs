/*
 * Registers this object's GameUnitConnector with SceneManager as "placeholder" on Start.
 */
using UnityEngine;

public class PlaceholderBehaviour : MonoBehaviour {

	public void Start () {
		GameUnitConnector go = GetComponent<GameUnitConnector>();
		SceneManager.Self.registerGameUnit(go, "placeholder");
	}
}
