/*
 * Draws every enabled mesh under this transform again each frame with one overlay material. Update
 * starts a recursive walk of the hierarchy. Skinned meshes are baked into pooled meshes that are
 * reused across frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectOverlay : MonoBehaviour {
	public Material material;
	Mesh m;
	List<Mesh> baked = new List<Mesh>();
	/// <summary>
	/// Index of the next free pooled mesh in this frame's walk; Update resets it so the pool is
	/// reused, not regrown.
	/// </summary>
	int bakedCount;
	void Awake() {
		m = new Mesh();
		material = (Material)Resources.Load("ObjectOverlayMaterial");
	}
	void Update () {
		bakedCount = 0;
		render(transform);
	}
	void render(Transform t) {
		m.Clear();
		if(
			//Skip editor only geometry
			t.name.Contains("Gizmo")
			|| !t.gameObject.activeInHierarchy
		) {
			// Returning before the child loop also skips every descendant, so an inactive or
			// Gizmo-named parent hides its whole subtree.
			return;
		}
		Matrix4x4 mtrx = Matrix4x4.identity;
		// The world-space TRS is built by hand because DrawMesh takes a matrix rather than a
		// Transform.
		mtrx.SetTRS(t.position, t.rotation, t.lossyScale);

		MeshFilter mf = t.GetComponent<MeshFilter>();
		if(mf != null && mf.GetComponent<Renderer>() != null && mf.GetComponent<Renderer>().enabled && mf.sharedMesh != null) {
			for(int i = 0; i < mf.sharedMesh.subMeshCount; i++) {
				Graphics.DrawMesh(mf.sharedMesh, mtrx, material, GameOptions.defaultLayer, Camera.main, i);
			}
		}
		SkinnedMeshRenderer smr = t.GetComponent<SkinnedMeshRenderer>();
		if(smr != null) {
			// The pool grows only when this frame has more skinned meshes than any earlier frame.
			if(bakedCount == baked.Count) baked.Add(new Mesh());
			Mesh bm = baked[bakedCount++];
			smr.BakeMesh(bm);
			for(int i = 0; i < bm.subMeshCount; i++) {
				Graphics.DrawMesh(bm, mtrx, material, GameOptions.defaultLayer, Camera.main, i);
			}
		}
		foreach(Transform child in t) {
			render(child);
		}
	}
	void OnDestroy() {
		m.Clear();
	}
}
