/*
 * Skin data. EvilGuiSkinState holds background, text and image appearance settings for one visual
 * state, and EvilGuiSkin groups four such states (normal, hover, clicked, selected) with rect
 * offsets and three sound objects. EvilGui.prepareSkins and SkinManager overwrite skinName with
 * the GameObject's name, replacing any name given to the constructor.
 */
using UnityEngine;

[System.Serializable]
public class EvilGuiSkinState {
    public Texture2D backGroundTexture ; 
    public Material backGroundMaterial;
    public int backGroundBorderSize ;
    public Color backGroundColor;

    public string textFont;
    public int textFontSize;
    public int textLineSpacing;
    public int textKerning;
    public int textVerticalPadding;
    public int textHorizontalPadding;
    public Material textMaterial;

	public Color textColor;
    public EvilGuiComponent.Align textVerticalAlign;
    public EvilGuiComponent.Align textHorizontalAlign;

    public int imageVerticalPadding;
    public int imageHorizontalPadding;
    public EvilGuiComponent.Align imageVerticalAlign;
    public EvilGuiComponent.Align imageHorizontalAlign;
    public Material imageMaterial;

}

public class EvilGuiSkin : MonoBehaviour {

    public string skinName;
    public int rectXoffset;
    public int rectYOffset;

    public GameObject clickedDownSound, clickedUpSound, hoverSound;
    
    public EvilGuiSkinState normal;
    public EvilGuiSkinState hover;
    public EvilGuiSkinState clicked;
    public EvilGuiSkinState selected;

    public EvilGuiSkin() {
    }
    public EvilGuiSkin(string _skinName) {
        skinName = _skinName;
    }


}
