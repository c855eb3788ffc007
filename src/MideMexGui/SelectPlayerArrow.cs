/*
 * For 0.3 seconds after each call to move, the arrow's scale pulses as 1 + 0.3·sin(10t). After
 * that it eases back to the uniform scale read from the z axis at Start.
 */
using UnityEngine;

public class SelectPlayerArrow : MonoBehaviour {
	private float startScale;
	private float lastMovement;

	void Start(){
		startScale = transform.localScale.z;
	}

	void Update () {
		if(Time.time - lastMovement > 0.3f){
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one*startScale, Time.deltaTime*20);
		}
		else{
			// For example, at t = 0.15 s the scale is 1 + 0.3·sin(1.5), which is about 1.30.
			float targetScale = 1+Mathf.Sin((Time.time - lastMovement)*10)*0.3f;
			transform.localScale = Vector3.one * targetScale;
		}
	}

	public void move(){
		lastMovement = Time.time;
	}
}
