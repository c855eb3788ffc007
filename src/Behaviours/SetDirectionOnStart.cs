/*
 * On the first Update after each enable and after Start, this turns the object to face negative
 * world Z, once.
 */
using UnityEngine;
#pragma warning disable
public class SetDirectionOnStart : MonoBehaviour {
	private bool init;
	private void OnEnable () {
		init = false;
	}
	private void Start () {
		init = false;
	}
	void Update () {
		if(!init) {
			this.transform.forward = -Vector3.forward;
			init = true;
		}
	}
}
