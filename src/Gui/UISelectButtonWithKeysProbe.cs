using UnityEngine;

/// <summary>
/// Put by UISelectButtonWithKeys on each of its buttons: when the mouse may drive the selector,
/// hovering a button selects it.
/// </summary>
public class UISelectButtonWithKeysProbe : MonoBehaviour {
	public UISelectButtonWithKeys masterSelector;

	void OnHover(bool isOver) {
		if (isOver && masterSelector != null && masterSelector.enabled && masterSelector.mouseAllowed) {
			masterSelector.select(gameObject);
		}
	}
}
