/*
 * Shows one GameUnit as a draggable inventory icon with a stack count. Drag start and drag end
 * toggle floating. The owning slot reads floating and sets isBusy to choose its background colour.
 * guiInventorySlot points back at that slot, so a drop target can check whether a swap fits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class GuiGameUnit : MonoBehaviour {

	public GuiInventorySlot guiInventorySlot;
	public UILabel sizeLabel;

	public GameUnit gameUnit;

	public bool isBusy = false;

	public bool floating =false;

	void OnDragEnd() {
		floating = false;
	}

	void OnDragStart() {
		floating = true;
	}
	
	void Update () {

		if (gameUnit.connector.stackable) {
			// Rounds the stack size every frame, so a size of 2.6 shows as 3.
			sizeLabel.text = Mathf.RoundToInt(gameUnit["Stacks"]["Stack Size"].asFloat).ToString();
		} else {
			sizeLabel.text = string.Empty;
		}
	}

	public static GuiGameUnit create(GameUnit gu, GameObject parent) {
		GameObject go = NGUITools.AddChild(parent, (GameObject)Resources.Load("GuiGameUnit"));
		go.transform.localPosition = -Vector3.forward*0.1f;
		GuiGameUnit b = go.GetComponent<GuiGameUnit>();
		b.gameUnit = gu;

		// Tries the Icon path first, then Preview/ plus the unit id, then the MissingObject
		// texture.
		Texture2D texture = (Texture2D)Resources.Load(gu["Generics"]["Icon"].asString, typeof(Texture2D));
		if (texture == null) {
			string path = "Preview/" + gu.gameUnitID;
			texture = (Texture2D)Resources.Load(path, typeof(Texture2D));
		}
		if (texture == null) {
			texture = ResourceManager.loadTexture("MissingObject");
		}
		go.GetComponent<UITexture>().mainTexture = texture;

		return b;
	}

	public void setSlot(GuiInventorySlot _guiInventorySlot) {
			guiInventorySlot = _guiInventorySlot;
	}


}
