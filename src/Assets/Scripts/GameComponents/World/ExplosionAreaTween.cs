using UnityEngine;

// The shockwave of an explosion: set to the explosion's radius, it grows from nothing to that radius while it
// fades out, on the gameplay clock.
public class ExplosionAreaTween : MonoBehaviour
{
	public float tweenTime = 0.4f;
	public EasingType easingType = EasingType.OutCubic;

	Easing easing;
	Color? baseColor;

	public void setRadius(float radius)
	{
		// Calling again cancels the running tween and starts over.
		if (easing != null)
			easing.clear();

		Renderer rend = GetComponentInChildren<Renderer>();
		Material mat = rend != null ? rend.material : null;
		// The colour is read only once, so later calls fade from the original alpha, not the faded
		// one.
		if (baseColor == null)
			baseColor = mat != null ? mat.color : Color.white;
		Color color = baseColor.Value;
		transform.localScale = Vector3.zero;

		easing = Easing.easeFloat(0f, 1f, tweenTime, easingType, RenderTimerType.EvilGameplay).setOnEasingProgressFloat(
			delegate(Easing es, float val)
			{
				// Stops the update if the object was destroyed while the tween was running.
				if (this == null)
					return;
				// The scale is the diameter: radius 3 at val 0.5 gives scale 3.
				transform.localScale = Vector3.one * (radius * 2f * val);
				if (mat != null)
					mat.color = new Color(color.r, color.g, color.b, color.a * (1f - val));
			}
		);
	}
}
