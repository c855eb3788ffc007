/*
 * Animates a Projector each frame with any mix of rotation, size driven by a curve over
 * accumulated time, hue cycling, and size driven by height above the map. All timing uses
 * EvilTimer.deltaTime(0). When both size options are on and the raycast hits, the height-based
 * size is written last and wins for that frame.
 */
using UnityEngine;

public class ProjectorAnimator : MonoBehaviour {
	Projector proj;
    private float baseSize;
    private HSBColor currentColor;

    public bool rotate;
    public Vector3 angularSpeed;

    public bool rotateSize;
    public float resizeSpeed;
    public AnimationCurve rotateSizeFunction;
    
    public bool rotateColor;
    public float rotateColorSpeed;

    public bool sizeByRange;
    public AnimationCurve sizeByRangeFunction;

    Material materialCopy;

    float functionPoint=0.0f;

	void Start() {
		proj = GetComponent<Projector>();
        // Captured once, so both curves scale from the starting size rather than compounding.
        baseSize = proj.orthographicSize;
        if (rotateColor) {
            // The material is copied so changing its color leaves the shared material of other
            // projectors untouched.
            materialCopy = new Material(proj.material);
            proj.material = materialCopy;
            currentColor = new HSBColor(proj.material.GetColor("_Color"));
        }
	}
	
	void Update() {
        if (rotate)
		    transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + angularSpeed * EvilTimer.deltaTime(0));

        if (rotateSize) {
            functionPoint += resizeSpeed * EvilTimer.deltaTime(0);
            proj.orthographicSize = baseSize * rotateSizeFunction.Evaluate(functionPoint);
        }

        if (rotateColor) {
            float newH = currentColor.h + rotateColorSpeed * EvilTimer.deltaTime(0);
            // Wraps hue past 1, so 0.98 plus 0.05 becomes 0.03; only the upper bound is wrapped.
            if (newH > 1.0f)
                newH--;

            currentColor.h = newH;
            materialCopy.SetColor("_Color", HSBColor.ToColor(currentColor));
        }

        if (sizeByRange) {
            RaycastHit hit;
            // Looks up to 50 units straight down on the map layer only; with no hit the size is
            // left unchanged this frame.
            Physics.Raycast(transform.position, Vector3.down, out hit, 50.0f, 1 << GameOptions.mapLayer);
            if (hit.transform == null)
                return;

            float range = Mathf.Abs(transform.position.y - hit.point.y);
            proj.orthographicSize = baseSize * sizeByRangeFunction.Evaluate(range);
        }
	}
}
