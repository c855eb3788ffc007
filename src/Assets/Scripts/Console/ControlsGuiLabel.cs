/*
 * Makes a UILabel alternate every half second between its original text in white and blinkText in
 * green while blinkText is non-empty, and restores the original once it is cleared.
 */
using UnityEngine;

public class ControlsGuiLabel : MonoBehaviour
{
	private string originalText;
	private UILabel label;
	private string _blinkText = string.Empty;
	public string blinkText{ 
		get{
			return _blinkText;
		}
		set{
			_blinkText = value;
			// Setting last to -1 makes the next Update switch immediately, since Time.time plus 1
			// always exceeds the 0.5 delay.
			last = -1;
		}
	}
	private Color blinkColor = Color.green;
	private float last;
	private float delta = 0.5f;
	private int i;
	
	void Start ()
	{
		label = GetComponent<UILabel>();
		originalText = label.text;
		last = Time.time;
	}

	void Update ()
	{
		if(blinkText != string.Empty)
		{
			if(Time.time - last > delta)
			{
				last = Time.time;
				// i alternates 0, 1, 0 and is not reset when blinkText changes, so the first
				// switch after a new value may show the original text first.
				i++;
				if(i > 1)
				{
					i = 0;
				}
				if(i == 0)
				{
					label.text = originalText;
					label.color = Color.white;
				}
				else
				{
					label.text = blinkText;
					label.color = blinkColor;
				}
			}
		}
		else
		{
			if(label.text != originalText)
			{
				label.text = originalText;
				label.color = Color.white;
			}
		}
	}
}
