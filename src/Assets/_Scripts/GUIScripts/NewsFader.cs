using UnityEngine;

// The label of the news box: a new text fades the old one out, takes its place and fades in.
public class NewsFader : MonoBehaviour
{
	public float fadeTime = 0.5f;

	UILabel label;
	Easing easing;

	void Awake()
	{
		label = GetComponentInChildren<UILabel>();
	}

	public void changeLabeltext(string text)
	{
		if (easing != null)
			easing.clear();

		Easing.onEasingProgressFloatDelegate setAlpha = delegate(Easing es, float val)
		{
			if (label != null)
				label.alpha = val;
		};
		easing = Easing.easeFloat(label.alpha, 0f, fadeTime, EasingType.OutCubic, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(setAlpha).setOnEasingComplete(
			delegate(Easing es)
			{
				if (label == null)
					return;
				label.text = text;
				easing = Easing.easeFloat(0f, 1f, fadeTime, EasingType.OutCubic, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(setAlpha);
			}
		);
	}
}
