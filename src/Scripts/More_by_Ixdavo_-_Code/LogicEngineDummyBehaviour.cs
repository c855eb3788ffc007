/*
 * Registers this object's GameUnitConnector as "logicEngineDummy" on Start and deregisters it on
 * destroy while SceneManager.Self exists.
 */
using UnityEngine;

public class LogicEngineDummyBehaviour : MonoBehaviour {

	private GameUnitConnector connector;

	public void Start () {
		connector = GetComponent<GameUnitConnector>();
		SceneManager.Self.registerGameUnit(connector, "logicEngineDummy");
	}

	public void OnDestroy () {
		if (SceneManager.Self != null) {
			SceneManager.Self.deregisterGameUnit(connector, "logicEngineDummy");
		}
	}
}
