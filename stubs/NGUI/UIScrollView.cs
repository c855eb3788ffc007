// Stands in for NGUI (UIScrollView): real: CenterOn moves the scroll view (and so its content) until the chosen
// child stands where the view's centre stood at first. Plain: no dragging, momentum or clipping.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	Vector3? origin;

	public void CenterOn(Transform child)
	{
		if (origin == null) origin = transform.localPosition;
		Vector3 centre = transform.parent != null ? transform.parent.TransformPoint(origin.Value) : origin.Value;
		Vector3 pos = transform.position + centre - child.position;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}
}
