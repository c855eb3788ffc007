using UnityEngine;

// Turns the editor camera between perspective and orthographic over a time: going flat it narrows its field of
// view to almost parallel before it turns orthographic, going back it widens again from there.
public class CameraSwitcher : MonoBehaviour {

	// Half the height the orthographic view shows at zoom 1.
	public float orthographicSize = 10f;
	public float flatFieldOfView = 1f;

	Camera cam;
	float perspectiveFieldOfView;
	float zoom = 1f;
	Easing easing;

	void Awake() {
		cam = GetComponent<Camera>();
		perspectiveFieldOfView = cam.fieldOfView;
	}

	public void toOrtho(float time) {
		if (cam.orthographic)
			return;
		perspectiveFieldOfView = cam.fieldOfView;
		easeFieldOfView(flatFieldOfView, time).setOnEasingComplete(delegate(Easing es) {
			cam.orthographic = true;
			cam.orthographicSize = orthographicSize * zoom;
		});
	}

	public void toPerspective(float time) {
		cam.orthographic = false;
		easeFieldOfView(perspectiveFieldOfView, time);
	}

	public void setZoom(float zoom) {
		this.zoom = zoom;
		cam.orthographicSize = orthographicSize * zoom;
	}

	Easing easeFieldOfView(float to, float time) {
		if (easing != null)
			easing.clear();
		easing = Easing.easeFloat(cam.fieldOfView, to, time, EasingType.InOutCubic, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(delegate(Easing es, float val) {
			cam.fieldOfView = val;
		});
		return easing;
	}
}
