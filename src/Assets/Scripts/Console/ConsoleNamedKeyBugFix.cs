/*
 * Every OnGUI pass draws an invisible, zero-size text field named with this GameObject's hash
 * code.
 */
using UnityEngine;
using System.CodeDom.Compiler;

public class ConsoleNamedKeyBugFix : MonoBehaviour 
{
	void OnGUI()
	{
		GUI.color = Color.clear;
		var s = gameObject.GetHashCode().ToString();
		GUI.SetNextControlName(s);
		var rect = new Rect(0, 0, 0, 0);
		GUI.TextField(rect, string.Empty, 0);
	}
}
