/*
 * Switches the widget's colour between a and b every delta seconds, setting a after the first
 * interval.
 */
using UnityEngine;

public class widgetColorAlternator : MonoBehaviour
{
	public Color a, b;
	public float delta;

	int i;

	float startTime;

	void Start()
	{
		startTime = Time.time;
	}

	void Update()
	{
		if (Time.time - startTime > delta)
		{
			startTime = Time.time;

			if (i == 0)
			{
				GetComponent<UIWidget>().color = a;
			}
			if (i == 1)
			{
				GetComponent<UIWidget>().color = b;
			}

			i++;
			if (i > 1)
			{
				i = 0;
			}
		}
	}
}
