/*
 * Carries one dragged element and whether drop handlers accept it.
 */
using UnityEngine;

public class DropRequest {

	public Transform element;
	public bool response = true;

	public DropRequest(Transform _element) {
		this.element = _element;
		this.response = true;
	}
}
