/*
 * Switches Unity to quality level index 2 once, when the component starts.
 */
using UnityEngine;

public class WiiUQualitySettings : MonoBehaviour {

	void Start () {
        QualitySettings.SetQualityLevel(2);
	}
	
	void Update () {
	
	}
}
