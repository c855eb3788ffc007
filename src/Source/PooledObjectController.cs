using UnityEngine;

//one pooled instance of a ResourceManager pool: the object, the pool it belongs to and the behaviour that tells its
//components when the pool hands it out or takes it back
public class PooledObjectController {

	public GameObject obj;
	public string poolID;
	public PooledObjectControllerBehaviour behaviour;

	public PooledObjectController(GameObject _obj) {
		obj = _obj;
		behaviour = obj.GetComponent<PooledObjectControllerBehaviour>();
		if (behaviour == null)
			behaviour = obj.AddComponent<PooledObjectControllerBehaviour>();
		behaviour.controller = this;
	}
}
