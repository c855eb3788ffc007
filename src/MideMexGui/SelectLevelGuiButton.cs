/*
 * Adds one level button under a parent and shows the level's icon and its upper-case localized
 * name from CatalogManager. A click calls the stored callback with the level name.
 */
using UnityEngine;

public class SelectLevelGuiButton : MonoBehaviour {
	public UITexture icon;
	public UILabel nameLabel;



	public string level;
	private SelectLevelGui.OnSelection onSelection;

	public static SelectLevelGuiButton create(GameObject parent, string level, SelectLevelGui.OnSelection onSelection){
		GameObject go = (GameObject)Resources.Load ("Gui/SelectLevelGuiButton");
		
		GameObject newTab = NGUITools.AddChild (parent, go);
		
		SelectLevelGuiButton button = newTab.GetComponent<SelectLevelGuiButton> ();
		
		button.level = level;
		// If no texture is found under LevelIcons for this name, a default item icon is used.
		button.icon.mainTexture = (Texture2D)Resources.Load ("LevelIcons/"+level);
		if(button.icon.mainTexture == null){
			button.icon.mainTexture = (Texture2D)Resources.Load ("Items/Icons/cosoCosaSignature_Icon");
		}
		button.nameLabel.text = CatalogManager.Self["LVL_"+level].ToUpper ();

		button.onSelection = onSelection;

		// An empty level name makes a blank placeholder: every widget turns transparent, the
		// UIButton is removed and the callback is cleared, so clickEvent does nothing.
		if (level == string.Empty) {
			foreach (UIWidget w in button.GetComponentsInChildren<UIWidget>(true)) {
				w.color = Color.clear;
			}
			DestroyImmediate(button.GetComponent<UIButton>());
			
			button.onSelection = null;
		}

		return button;
	}

	public void clickEvent(){
		if(onSelection != null)
			onSelection(level);
	}
}
