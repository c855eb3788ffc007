/*
 * On the first frame, places itself one parent height above the parent widget. After that it
 * scrolls down each frame and wraps back up once its local Y drops below half a screen.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour
{
	public UIWidget parent;

	private bool _init;

	private void init()
	{
		_init = true;
		if (parent != null)
		{
			transform.localPosition = parent.transform.localPosition + Vector3.up * (float)parent.height;
		}
	}

	private void Update()
	{
		if (!_init)
		{
			init();
		}
		base.transform.position += Vector3.down * 0.1f * Time.deltaTime;
		if (base.transform.localPosition.y < -(float)Screen.height / 2f)
		{
			// Example: on a 1080 pixel screen it wraps at -540 back up to 1620.
			base.transform.localPosition = Vector3.up * (float)Screen.height / 2f * 3f;
		}
	}
}
