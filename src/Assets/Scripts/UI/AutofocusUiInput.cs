using UnityEngine;

public class AutofocusUiInput : MonoBehaviour {


	// Use this for initialization
	void Start () {
		// Gives keyboard focus to this input as soon as it starts.
		UIInput.selection = GetComponent<UIInput>();
	}

}
