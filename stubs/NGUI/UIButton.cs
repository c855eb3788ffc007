// Stands in for NGUI (UIButton): real: an OnClick message reaching an enabled button calls its onClick list.
// Plain: the colours it would tint with.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color defaultColor = Color.white;
	public GameObject tweenTarget;

	public bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}
