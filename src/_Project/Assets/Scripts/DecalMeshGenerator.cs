/*
 * Builds a mesh for this object from the map geometry around and below it. A capsule overlap finds
 * map-layer colliders, and each distinct root's child meshes are copied one submesh at a time into
 * this object's local space. The copies are then merged into a new mesh on the attached filter.
 * Awake fills any missing filter or renderer reference from the same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalMeshGenerator : MonoBehaviour {

	public MeshFilter myMeshFilter;
	public MeshRenderer myMeshRenderer;

	private void Awake () {
		if (myMeshRenderer == null) {
			myMeshRenderer = GetComponent <MeshRenderer> ();
		}
		if (myMeshFilter == null) {
			myMeshFilter = GetComponent <MeshFilter> ();
		}
	}

	public void generateDecalMesh (float size) {
		// The previous generated mesh is destroyed so repeated calls do not pile up meshes.
		if (myMeshFilter.mesh != null) {
			myMeshFilter.mesh.Clear ();
			DestroyImmediate (myMeshFilter.mesh);
		}
		// The capsule runs 10 units straight down with radius size+1. Hits are written into the
		// shared GameOptions.detectedColliders buffer, so n never exceeds that buffer's length.
		int n = Physics.OverlapCapsuleNonAlloc (transform.position, transform.position+(Vector3.down*10), size+1, GameOptions.detectedColliders, 1 << GameOptions.mapLayer);
		List <CombineInstance> combines = new List <CombineInstance> ();
		List <Transform> objs = new List <Transform> ();
		for (int i = 0; i < n; i++) {
			Transform obj = GameOptions.detectedColliders [i].transform.root;
			if (obj.gameObject.tag == "Liquid") {
				continue;
			}
			// The check is on the root, so a root with several colliders adds its meshes only
			// once.
			if (objs.Contains (obj)) {
				continue;
			}
			objs.Add (obj);
			MeshFilter[] filters = obj.GetComponentsInChildren <MeshFilter> ();
			for (int f = 0; f < filters.Length; f++) {
				for (int s = 0; s < filters[f].sharedMesh.subMeshCount; s++) {
					CombineInstance combine;
					combine = new CombineInstance ();
					// The shared mesh is copied so the source asset is untouched, and the copies
					// are destroyed after combining.
					combine.mesh = Object.Instantiate (filters[f].sharedMesh) as Mesh;
					combine.subMeshIndex = s;
					// Position and rotation are relative to this transform, while scale is the
					// filter's own local scale.
					combine.transform = Matrix4x4.TRS (transform.InverseTransformPoint (filters[f].transform.position), Quaternion.Inverse (transform.rotation) * filters[f].transform.rotation, filters[f].transform.localScale);
					combines.Add (combine);
				}
			}
		}
		myMeshFilter.mesh = new Mesh ();
		// Passing true twice merges everything into a single submesh and applies each instance's
		// matrix.
		myMeshFilter.mesh.CombineMeshes (combines.ToArray (), true, true);
		for (int c = 0; c < combines.Count; c++) {
			DestroyImmediate (combines[c].mesh);
		}
	}


}
