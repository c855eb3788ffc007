/*
 * Sets the UILabel text from the catalog at Start, upper- or lower-cased according to stringSetup.
 */
using UnityEngine;

public class AutotranslateUILabel : MonoBehaviour {

	public string key;
	public StringSetup stringSetup;

	// Use this for initialization
	void Start () {
		if (CatalogManager.containKey(key)) {
			switch (stringSetup) {
				case StringSetup.NoChange:
					GetComponent<UILabel>().text = CatalogManager.Self[key];
					break;
				case StringSetup.ToUpper:
					GetComponent<UILabel>().text = CatalogManager.Self[key].ToUpper();
					break;
				case StringSetup.ToLower:
					GetComponent<UILabel>().text = CatalogManager.Self[key].ToLower();
					break;
			}
		} else {
			// A missing key only logs an error; the label keeps its text, and OnLabelTextChange is
			// still sent.
			Debug.LogError("Catalog key not found: " + key);
		}
		gameObject.SendMessage("OnLabelTextChange", SendMessageOptions.DontRequireReceiver);
	}


}
