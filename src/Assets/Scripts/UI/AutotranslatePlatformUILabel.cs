/*
 * Sets the UILabel to the catalog text for key plus _PC, so MENU becomes MENU_PC, then sends
 * OnLabelTextChange.
 */
using UnityEngine;

public class AutotranslatePlatformUILabel : MonoBehaviour {

	public string key;

	// Use this for initialization
	void Start () {
		key += "_PC";
		if (CatalogManager.containKey(key)) {
			GetComponent<UILabel>().text = CatalogManager.Self[key];
		} else {
			Debug.LogError("Catalog key not found: " + key);
		}
		gameObject.SendMessage("OnLabelTextChange", SendMessageOptions.DontRequireReceiver);
	}


}
