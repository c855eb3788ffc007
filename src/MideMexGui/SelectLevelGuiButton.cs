using UnityEngine;

public class SelectLevelGuiButton : MonoBehaviour {
	public UITexture icon;
	public UILabel nameLabel;



	public string level;
	private SelectLevelGui.OnSelection onSelection;

	public static SelectLevelGuiButton create(GameObject parent, string level, SelectLevelGui.OnSelection onSelection){
		GameObject go = (GameObject)Resources.Load ("Gui/SelectLevelGuiButton");
		
		GameObject newTab = NGUITools.AddChild (parent, go);
		
		SelectLevelGuiButton fmpgb = newTab.GetComponent<SelectLevelGuiButton> ();
		
		fmpgb.level = level;
		fmpgb.icon.mainTexture = (Texture2D)Resources.Load ("LevelIcons/"+level);
		if(fmpgb.icon.mainTexture == null){
			fmpgb.icon.mainTexture = (Texture2D)Resources.Load ("Items/Icons/cosoCosaSignature_Icon");
		}
		fmpgb.nameLabel.text = CatalogManager.Self["LVL_"+level].ToUpper ();

		fmpgb.onSelection = onSelection;

		if (level == string.Empty) {
			foreach (UIWidget w in fmpgb.GetComponentsInChildren<UIWidget>(true)) {
				w.color = Color.clear;
			}
			DestroyImmediate(fmpgb.GetComponent<UIButton>());
			
			fmpgb.onSelection = null;
		}

		return fmpgb;
	}

	public void clickEvent(){
		if(onSelection != null)
			onSelection(level);
	}
}
