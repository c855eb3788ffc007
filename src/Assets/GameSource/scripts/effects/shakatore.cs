/*
 * Holds still for two frames, then bobs the object along direction around its recorded position,
 * or eases it back there when shake is off.
 */
using UnityEngine;

public class shakatore : MonoBehaviour {
    public float timeMul = 25.0f;
    public Vector2 direction = Vector3.right * 0.01f;
    public bool shake = true;
    private Vector3 original;
    private int n =0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
        n++;

        // Runs once: records the rest position and sets child widget anchors to update only on
        // enable.
        if (n == 3) {

            original = this.transform.position;
            UIWidget[] widgets = this.gameObject.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget w in widgets) {
                w.updateAnchors = UIRect.AnchorUpdate.OnEnable;
                
            }
        }
        if (n > 2)
        {
            // (cos+1)/4 spans 0 to 0.5, so the object swings between original and original +
            // direction/2.
            if (shake)
                this.transform.position = original + (Vector3)direction * ((Mathf.Cos(Time.time * timeMul) + 1) / 4);
            else
                this.transform.position = Vector3.Lerp(this.transform.position,original,0.1f  * Time.deltaTime);
        }
	}
}
