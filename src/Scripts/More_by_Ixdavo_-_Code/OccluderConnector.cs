/*
 * Copies this object's position, Euler rotation and scale every frame into the linked
 * NavmeshBehaviour.Occluder record, so edits persist when saved.
 */
using UnityEngine;

public class OccluderConnector : MonoBehaviour {

	public NavmeshBehaviour.Occluder occluder;

	void Update () {
		occluder.x = transform.position.x;
		occluder.y = transform.position.y;
		occluder.z = transform.position.z;
		occluder.rx = transform.rotation.eulerAngles.x;
		occluder.ry = transform.rotation.eulerAngles.y;
		occluder.rz = transform.rotation.eulerAngles.z;
		occluder.sx = transform.localScale.x;
		occluder.sy = transform.localScale.y;
		occluder.sz = transform.localScale.z;
	}
}
