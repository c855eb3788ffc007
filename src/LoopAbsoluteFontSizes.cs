/*
 * Makes a UILabel switch between two font sizes every period seconds, measured with
 * EvilTimer.time(0); both sizes are given for a 1080-pixel-high screen.
 */
using UnityEngine;

public class LoopAbsoluteFontSizes : MonoBehaviour
{
	public int mainAbsouteFontSize;
	public int switchedAbsouteFontSize;
	public float period;
	public bool debug;
	public int currentSizeAbsEquivalent;

	private UILabel label;
	private float lastSwitch;
	private bool switched;

	void Awake()
	{
		label = GetComponent<UILabel>();
		// Scales to the real screen height: size 40 at 720 pixels gives 26.67, rounded to 27.
		label.fontSize = Mathf.RoundToInt(mainAbsouteFontSize * (Screen.height / 1080f));
	}
	
	void Update ()
	{
		if (EvilTimer.time(0) > lastSwitch + period)
		{
			lastSwitch = EvilTimer.time(0);
			switchSize();
		}
		
		if (!debug) return;
		
		// In debug mode, converts the current size back into 1080-pixel units for inspection.
		currentSizeAbsEquivalent = Mathf.RoundToInt(GetComponent<UILabel>().fontSize * (1080f / Screen.height));
	}

	private void switchSize()
	{
		switched = !switched;
		if (switched)
			label.fontSize = Mathf.RoundToInt(switchedAbsouteFontSize * (Screen.height / 1080f));
		else
			label.fontSize = Mathf.RoundToInt(mainAbsouteFontSize * (Screen.height / 1080f));
	}
}
