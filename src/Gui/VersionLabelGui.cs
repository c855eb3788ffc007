/*
 * Shows the build version, prefixed with BUILD, in this label.
 */
using UnityEngine;

public class VersionLabelGui : MonoBehaviour
{
	void Start()
	{
		GetComponent<UILabel>().text = "BUILD " + GameOptions.buildVersion;
	}
}
