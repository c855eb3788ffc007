using UnityEngine;

//sits on every pooled object: its components subscribe here to reset themselves when the pooler activates the
//object (onActivation) and to unpair themselves when it goes back to the free pool (onDeactivation)
public class PooledObjectControllerBehaviour : MonoBehaviour {

	public delegate void ObjectActivated(PooledObjectControllerBehaviour myself);

	public event ObjectActivated onActivation;
	public event ObjectActivated onDeactivation;

	public PooledObjectController controller;

	public void onActivate() {
		if (onActivation != null) onActivation(this);
	}

	public void onDeactivate() {
		if (onDeactivation != null) onDeactivation(this);
	}
}
