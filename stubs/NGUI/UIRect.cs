// Stands in for NGUI (UIRect): the anchors of a widget or panel. Plain except that UpdateAnchors sizes a widget
// from the widgets its anchors point at.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		// The offset of this point along one axis of its target (the screen when the target is no widget).
		public float offset(bool horizontal)
		{
			UIWidget w = target.GetComponent<UIWidget>();
			float size = w != null ? (horizontal ? w.width : w.height) : (horizontal ? Screen.width : Screen.height);
			return relative * size + absolute;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0);
	public AnchorPoint rightAnchor = new AnchorPoint(1);
	public AnchorPoint bottomAnchor = new AnchorPoint(0);
	public AnchorPoint topAnchor = new AnchorPoint(1);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	void OnEnable()
	{
		if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors();
	}

	void Start()
	{
		UpdateAnchors();
	}

	void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
	}

	public void ResetAnchors()
	{
	}

	public void UpdateAnchors()
	{
		UIWidget w = this as UIWidget;
		if (w == null) return;
		if (leftAnchor.target != null && rightAnchor.target != null)
		{
			w.width = Mathf.RoundToInt(rightAnchor.offset(true) - leftAnchor.offset(true));
		}
		if (bottomAnchor.target != null && topAnchor.target != null)
		{
			w.height = Mathf.RoundToInt(topAnchor.offset(false) - bottomAnchor.offset(false));
		}
	}
}
