/*
 * Plays a full-screen transition effect from the Gui/girandola prefab that follows the main
 * camera. Progress is elapsed time over easingTime. The circle reaches full size at 0.5 while the
 * rainbows fade in up to 1; at 1, onEasing fires once, then both shrink and fade, and past 2 the
 * object is destroyed. With easingTime 2, a white fade starts at 1 s, peaks at 2 s, clears by 3 s,
 * and the object is gone after 4 s.
 */
using UnityEngine;

public class GirandolaBehaviour : MonoBehaviour {
	public delegate void OnEasing();
	public Transform rainbows;
	public Transform circle;

	public float rotationSpeed	= -10;

	private float startTime;

	public float easingTime		= 2;
	OnEasing onEasing;

	public static GirandolaBehaviour create( OnEasing onEasing ){
		GameObject gObj		= (GameObject)GameObject.Instantiate(Resources.Load("Gui/girandola"));
		GirandolaBehaviour gb 	= gObj.GetComponent<GirandolaBehaviour>();
		gb.onEasing 			= onEasing;
		return gb;
	}
	
	void Start () {
		startTime 	= Time.time;
	}
	
	bool delegateTriggered;
	bool fadeStarted;
	void Update () {
		float percent 			= ((Time.time - startTime)/easingTime);

		// Scales to 1.2 times the orthographic view width and sits one unit in front of the
		// camera, covering the screen.
		transform.localScale = Vector3.one * Camera.main.orthographicSize * 2f * Camera.main.aspect * 1.2f;
		transform.position = Camera.main.transform.position + Vector3.forward;
		rainbows.Rotate(0, Time.deltaTime*rotationSpeed, 0);

		if( percent < 1 ){
			circle.localScale = Vector3.one * Mathf.Clamp01(percent*2);
			rainbows.GetComponent<Renderer>().sharedMaterial.color = new Color(1, 1, 1, Mathf.Clamp01(percent));
		}else{
			if( !delegateTriggered ){
				delegateTriggered = true;
				if( onEasing != null ){
					onEasing();
				}
				
			}
			circle.localScale = Vector3.one * Mathf.Clamp01(1 - (percent-1));
			rainbows.GetComponent<Renderer>().sharedMaterial.color = new Color(1, 1, 1, Mathf.Clamp01(1-(percent-1)));
		}
		if( percent > 0.5f && !fadeStarted ){
			// The fadeStarted flag keeps this fade from restarting every frame.
			EvilCameraManager.Self.FadeOutColor(Color.white, easingTime/2, EasingType.Linear).setOnEasingComplete(	(Easing es) => EvilCameraManager.Self.FadeIn(easingTime/2, EasingType.Linear));
			fadeStarted = true;
		}
		if( percent > 2 ){
			Destroy( gameObject );
		}
	}
}
