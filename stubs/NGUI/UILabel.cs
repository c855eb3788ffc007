// Stands in for NGUI (UILabel, UIFont): plain: a label keeps its text, font, font size and spacing.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont bitmapFont;
	public int fontSize = 16;
	public int spacingX;
}

public class UIFont : MonoBehaviour
{
}
