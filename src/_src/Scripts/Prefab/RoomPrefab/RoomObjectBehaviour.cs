/*
 * Base class for room objects: Start registers each object with the RoomBehaviour under its root
 * scene prefab, when one is found, then calls _Start.
 */
using UnityEngine;

public abstract class RoomObjectBehaviour : MonoBehaviour {
	private void Start(){
		//requires SceneManager
		if(SceneManager.Self != null){
			ScenePrefab bp = SceneManager.Self.GetRootScenePrefab(this.transform);
			if(bp != null){
				RoomBehaviour rb = bp.GetComponentInChildren<RoomBehaviour>();
				if(rb != null){
					rb.registerObjectBehaviour(this);
				}
			}
		}
		_Start();
	}
	protected abstract void _Start();
	public abstract void onRoomCompleted();
}
