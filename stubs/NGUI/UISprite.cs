// Stands in for NGUI (UISprite, UIAtlas, UISpriteData): plain: a sprite keeps its atlas and sprite name.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

[System.Serializable]
public class UISpriteData
{
	public string name;
}
