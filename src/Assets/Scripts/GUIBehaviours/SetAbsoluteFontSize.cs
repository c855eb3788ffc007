/*
 * Scales a label's font size from a 1080-pixel-high reference to the current screen height once,
 * so 40 at 720 pixels gives floor(26.67) = 26.
 */
using UnityEngine;

public class SetAbsoluteFontSize : MonoBehaviour 
{
	public int absouteFontSize;
	public bool debug = false;
	public int currentSizeAbsEquivalent;



	void Awake()
	{
		GetComponent<UILabel>().fontSize = Mathf.FloorToInt( absouteFontSize * ( Screen.height / 1080.0f ) );
	}


	// Update is called once per frame
	void Update () 
	{

		if( !debug )
			return;

		// With debug on, reports the reverse conversion.
		currentSizeAbsEquivalent = Mathf.FloorToInt( GetComponent<UILabel>().fontSize * ( 1080.0f / Screen.height ) );
	}
}
