/*
 * Anchors this UIWidget to its parent, or to its grandparent when fitToParentsParent is set,
 * covering the fraction given by size on each enabled axis, optionally centred. The fit is applied
 * in Start, again on the second Update, and whenever updateSize is called.
 */
using UnityEngine;

public class AutofitUIWidget : MonoBehaviour {

	public bool horizontal	= true;
	public bool vertical	= true;
	public Vector2 size		= Vector2.one;

	public UIRect.AnchorUpdate updateAnchor = UIRect.AnchorUpdate.OnUpdate;

	public bool centerWidget = false;

	public bool fitToParentsParent = false;

	void Start () {
		_Reset();
	}

	int init = 0;

	void Update () {
		// init reaches 1 after the first Update, so the second Update re-runs _Reset once; later
		// frames only increment it.
		if (init == 1) {
			init ++;
			_Reset ();
		} else {
			init ++;
		}

	}

	public void updateSize () {
		_Reset();
	}

	void _Reset () {
		Transform parent = this.transform.parent;
		if (fitToParentsParent) {
			parent = this.transform.parent.parent;
		}

		this.GetComponent<UIWidget>().bottomAnchor.absolute = 0;
		this.GetComponent<UIWidget>().topAnchor.absolute = 0;
		this.GetComponent<UIWidget>().leftAnchor.absolute = 0;
		this.GetComponent<UIWidget>().rightAnchor.absolute = 0;

		this.GetComponent<UIWidget>().leftAnchor.target = parent;
		this.GetComponent<UIWidget>().rightAnchor.target = parent;
		this.GetComponent<UIWidget>().topAnchor.target = parent;
		this.GetComponent<UIWidget>().bottomAnchor.target = parent;

		if (centerWidget) {
			// The leftover space is split evenly: size.x 0.8 gives s1 0.1, so left is 0.1 and
			// right is 0.9 of the parent.
			float s1 = (1-size.x) / 2;
			float s2 = (1-size.y) / 2;

			this.GetComponent<UIWidget>().bottomAnchor.relative = s2;
			this.GetComponent<UIWidget>().topAnchor.relative = size.y + s2;
			this.GetComponent<UIWidget>().leftAnchor.relative = s1;
			this.GetComponent<UIWidget>().rightAnchor.relative = size.x  + s1;
		} else {
			this.GetComponent<UIWidget>().bottomAnchor.relative = 0;
			this.GetComponent<UIWidget>().topAnchor.relative = size.y;
			this.GetComponent<UIWidget>().leftAnchor.relative = 0;
			this.GetComponent<UIWidget>().rightAnchor.relative = size.x;
		}
		
		// Clearing both targets leaves that axis unanchored.
		if (!vertical) {
			this.GetComponent<UIWidget>().bottomAnchor.target = null;
			this.GetComponent<UIWidget>().topAnchor.target = null;
		}
		if (!horizontal) {
			this.GetComponent<UIWidget>().leftAnchor.target = null;
			this.GetComponent<UIWidget>().rightAnchor.target = null;
		}
		
		this.GetComponent<UIWidget>().updateAnchors = updateAnchor;
		// ResetAnchors then UpdateAnchors, so the new targets and offsets take effect at once.
		this.GetComponent<UIWidget>().ResetAnchors();
		this.GetComponent<UIWidget>().UpdateAnchors();
	}


}
