using UnityEngine;

// Marks a child collider of a game unit: the unit's connector fills in `connector` at start, so that whoever
// touches the collider reaches the unit it belongs to.
public class Collidatore : MonoBehaviour {

	[HideInInspector]
	public GameUnitConnector connector;
}
