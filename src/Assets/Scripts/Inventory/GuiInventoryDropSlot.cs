/*
 * Drop target that accepts any icon, raises onDropped with the icon's GameUnit, and destroys the
 * icon object it receives.
 */
using UnityEngine;
using Rewired;


public class GuiInventoryDropSlot : MonoBehaviour {
	public GameUnit gameUnit;
	public delegate void OnDropped(GameUnit gu);
	public event OnDropped onDropped;

	public void OnNewItem(Transform item) {
		NGUITools.Destroy(item.gameObject);
	}


	public void OnDropItem(DropRequest dr) {
		// With no subscribers, the request is left as it was.
		if (onDropped == null) {
			return;
		}
		dr.response = true;
		GameUnit gu = dr.element.GetComponent<GuiGameUnit>().gameUnit;
		onDropped(gu);
	}

}
