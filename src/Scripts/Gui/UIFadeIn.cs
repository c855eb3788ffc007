using UnityEngine;

// Added to a GUI to fade its widgets in from transparent; it removes itself once they are shown.
public class UIFadeIn : MonoBehaviour
{
	public float fadeTime = 0.2f;
	public EasingType easingType = EasingType.Linear;

	UIWidget[] widgets;
	Easing easing;

	void Awake()
	{
		widgets = GetComponentsInChildren<UIWidget>();
		foreach (UIWidget w in widgets)
			w.alpha = 0f;
	}

	// Started here, so that whoever adds it can set its easingType first.
	void Start()
	{
		easing = Easing.easeFloat(0f, 1f, fadeTime, easingType, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(
			delegate(Easing es, float val)
			{
				foreach (UIWidget w in widgets)
					if (w != null)
						w.alpha = val;
			}
		).setOnEasingComplete(
			delegate(Easing es)
			{
				if (this != null)
					Destroy(this);
			}
		);
	}

	void OnDestroy()
	{
		if (easing != null)
			easing.clear();
	}
}
