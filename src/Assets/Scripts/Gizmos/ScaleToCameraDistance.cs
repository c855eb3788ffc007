using UnityEngine;

// Keeps an editor gizmo the same size on screen: it scales with its distance from the main camera.
public class ScaleToCameraDistance : MonoBehaviour {

	// The distance at which the gizmo has its own scale.
	public float referenceDistance = 10f;

	Vector3 baseScale;
	bool started = false;

	// Called by the gizmo's maker too, to size it at once; the scale it finds first stays its own.
	public void Start () {
		if (!started) {
			baseScale = transform.localScale;
			started = true;
		}
		LateUpdate();
	}

	void LateUpdate () {
		Camera cam = Camera.main;
		if (cam == null)
			return;
		float distance = cam.orthographic ? cam.orthographicSize * 2f : Vector3.Distance(cam.transform.position, transform.position);
		transform.localScale = baseScale * (distance / referenceDistance);
	}
}
