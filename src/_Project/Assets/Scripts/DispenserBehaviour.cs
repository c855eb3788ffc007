/*
 * Registers its animator with GamePlayManager while alive and fires the "refilled" or "picked"
 * trigger when the slot raises the matching event.
 */
using UnityEngine;

public class DispenserBehaviour : MonoBehaviour {

	public ObjectStandLockSlot objectStand; 
	public Animator animator;

	private void Start () {
		GamePlayManager.registerAnimator (animator);
		objectStand.itemRefilled += delegate {
			animator.SetTrigger ("refilled");
		};
		objectStand.itemPicked += delegate {
			animator.SetTrigger ("picked");
		};
	}

	private void OnDestroy () {
		GamePlayManager.unregisterAnimator (animator);
	}

}
