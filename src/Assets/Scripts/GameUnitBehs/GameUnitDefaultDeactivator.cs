/*
 * Turns the object off whenever its pool controller deactivates it; activation does nothing here.
 */
using UnityEngine;

public class GameUnitDefaultDeactivator : MonoBehaviour {
    
    void Start() {
        PooledObjectControllerBehaviour po = GetComponent<PooledObjectControllerBehaviour>();
        // Needs a PooledObjectControllerBehaviour on the same object.
        po.onActivation += new PooledObjectControllerBehaviour.ObjectActivated(onObjectActivated);
        po.onDeactivation += new PooledObjectControllerBehaviour.ObjectActivated(onObjectDeactivated);
    }

    void onObjectDeactivated(PooledObjectControllerBehaviour myself) {
        gameObject.SetActive(false);
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself) {

    }

}
