using UnityEngine;

// The black curtain over the game view: the logic blocks draw and lift it with a fade, the states lift it at once.
public class BlackCurtainManager : MonoBehaviour {

	protected static BlackCurtainManager _self;
	public static BlackCurtainManager Self
	{
		get
		{
			if(_self == null)
			{
				_self = FindObjectOfType(typeof(BlackCurtainManager)) as BlackCurtainManager;
			}
			return _self;
		}
	}

	// The black widget that covers the view; its alpha is the curtain's.
	public UIWidget curtain;

	Easing easing;

	void Awake()
	{
		if(curtain == null)
			curtain = GetComponentInChildren<UIWidget>(true);
	}

	// Lifts the curtain at once.
	public void reset()
	{
		if(easing != null)
			easing.clear();
		setAlpha(0f);
	}

	// Fades the curtain in (enable) or out over time, then propagates the block's "OnComplete".
	public void toggleCurtain(bool enable, float time, LEBlock caller)
	{
		if(easing != null)
			easing.clear();
		float from = curtain != null ? curtain.alpha : (enable ? 0f : 1f);
		easing = Easing.easeFloat(from, enable ? 1f : 0f, time, EasingType.Linear, RenderTimerType.UnityUpdate).setOnEasingProgressFloat(
			delegate(Easing es, float val)
			{
				setAlpha(val);
			}
		).setOnEasingComplete(
			delegate(Easing es)
			{
				if(caller != null)
					caller.propagate("OnComplete", true);
			}
		);
	}

	void setAlpha(float alpha)
	{
		if(curtain == null)
			return;
		curtain.alpha = alpha;
		curtain.enabled = alpha > 0f;
	}
}
