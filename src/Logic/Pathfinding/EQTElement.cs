/*
 * A base element with a position and flags for whether it is inside and whether it is static.
 * Subclasses override the empty enter and exit hooks.
 */
using UnityEngine;

public class EQTElement {
	public Vector3 position;
	public bool inside;
	public bool staticObject;
	
	public void initStatic(Vector3 objectPosition)
	{
		position = objectPosition;
		staticObject = true;
	}
	
	public virtual void OnEnterArea() {}
	public virtual void OnExitArea() {}
}
