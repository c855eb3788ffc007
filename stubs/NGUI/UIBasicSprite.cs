// Stands in for NGUI (UIBasicSprite): plain: the fill amount that sprites and textures share.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
	float fill = 1f;

	public float fillAmount
	{
		get { return fill; }
		set { fill = Mathf.Clamp01(value); }
	}
}
