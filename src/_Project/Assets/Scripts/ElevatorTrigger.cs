/*
 * Counts the CharacterControllers found at the roots of colliders in this trigger. Each newly
 * listed controller calls moveUp on the Elevator on this GameObject, and moveDown is called once
 * the list empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElevatorTrigger : MonoBehaviour {

	private Elevator elevator;

	List <CharacterController> objects = new List <CharacterController> ();

	private void OnTriggerEnter (Collider other) {
		Transform root = SceneManager.Self.GetRootGameObject (other.transform);
		if (root != null) {
			CharacterController cc = root.GetComponent <CharacterController> ();
			if (cc != null) {
				enter (cc);
			}
		}
	}

	private void OnTriggerExit (Collider other) {
		Transform root = SceneManager.Self.GetRootGameObject (other.transform);
		if (root != null) {
			CharacterController cc = root.GetComponent <CharacterController> ();
			if (cc != null) {
				exit (cc);
			}
		}
	}

	public void enter (CharacterController obj) {
		// The list ignores repeat enters, so extra colliders on the same root do not resend
		// moveUp.
		if (!objects.Contains (obj)) {
			objects.Add (obj);
			elevator.moveUp (null);
		}
	}

	public void exit (CharacterController obj) {
		objects.Remove (obj);
		// This also fires when the leaving controller was never listed, as long as the list ends
		// up empty.
		if (objects.Count == 0) {
			elevator.moveDown (null);
		}
	}

	private void Start () {
		elevator = GetComponent <Elevator> ();
	}
}
