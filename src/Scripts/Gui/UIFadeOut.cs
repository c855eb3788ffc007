using UnityEngine;

// Added to a GUI to fade its widgets out; it keeps them hidden and calls onComplete once they are gone.
public class UIFadeOut : MonoBehaviour
{
	public delegate void OnFadeComplete();

	public float fadeTime = 0.2f;
	public EasingType easingType = EasingType.Linear;
	public OnFadeComplete onComplete;

	Easing easing;

	// Started here, so that whoever adds it can set its easingType and onComplete first.
	void Start()
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		float[] alphas = System.Array.ConvertAll(widgets, w => w.alpha);
		easing = Easing.easeFloat(1f, 0f, fadeTime, easingType, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(
			delegate(Easing es, float val)
			{
				for (int i = 0; i < widgets.Length; i++)
					if (widgets[i] != null)
						widgets[i].alpha = alphas[i] * val;
			}
		).setOnEasingComplete(
			delegate(Easing es)
			{
				if (this != null && onComplete != null)
					onComplete();
			}
		);
	}

	void OnDestroy()
	{
		if (easing != null)
			easing.clear();
	}
}
