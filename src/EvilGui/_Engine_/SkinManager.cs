/*
 * On Awake, collects every EvilGuiSkin among this object's children into skins and sets each
 * skinName to its GameObject's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinManager : MonoBehaviour {
    public List<EvilGuiSkin> skins;
    // Use this for initialization
    void Awake() {
        skins = new List<EvilGuiSkin>();
        foreach(EvilGuiSkin g in GetComponentsInChildren<EvilGuiSkin>()) {
            g.skinName = g.name;
            skins.Add(g);
        }
    }
    void Start () {
        
	}
	
}
