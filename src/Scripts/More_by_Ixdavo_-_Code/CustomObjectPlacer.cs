/*
 * Base component whose updateEditor does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class CustomObjectPlacer : MonoBehaviour {

	public virtual void updateEditor () {}
}
