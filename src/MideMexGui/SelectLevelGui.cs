/*
 * Lays out one button per level name in a horizontal row, keeps the highlighted button centered
 * and shows its description. A clicked level is forwarded to the caller's callback. The button
 * array is static, so every instance shares it and each call to create replaces it. The two move
 * methods rotate that array and rename the button objects after their new slots. create fills the
 * array, Start finds the table, and Update recenters the row every frame and repositions the table
 * once after a short delay.
 */
using UnityEngine;

public class SelectLevelGui : MonoBehaviour {
	public GameObject buttonsContainer;
	public UISelectButtonWithKeys selector;
	public UICenterOnChild centerOnChild;
	public UILabel infoLabel;

	private string[] levels;
	private static SelectLevelGuiButton[] buttons;
	private OnSelection onSelectionDelegate;
	private int waitFrames = 1;
	private int initWait;
	private UITable table;

	public delegate void OnSelection(string level);

	/// <summary>
	/// Rotates the array one step toward the front, so buttons A, B, C become B, C, A.
	/// </summary>
	public static void moveLevelsRight(){
		SelectLevelGuiButton b = buttons [0];
		
		for(int i=1;i<buttons.Length;i++){
			int nextIndex = i-1;
			buttons [nextIndex] = buttons [i];
			buttons[nextIndex].gameObject.name = nextIndex.ToString ();
		}
		
		buttons [buttons.Length -1] = b;
		buttons[buttons.Length -1].gameObject.name = buttons.Length.ToString ();
	}
	
	/// <summary>
	/// Rotates the array one step toward the back, so A, B, C become C, A, B, and the button that
	/// wraps to the front is named "0".
	/// </summary>
	public static void moveLevelsLeft(){
		SelectLevelGuiButton b = buttons [buttons.Length-1];
		
		for(int i=buttons.Length-2;i>=0;i--){
			int nextIndex = i+1;
			buttons [nextIndex] = buttons [i];
			buttons[nextIndex].gameObject.name = nextIndex.ToString ();
		}
		
		buttons [0] = b;
		buttons[0].gameObject.name = "0";
	}

	void Update(){
		refresh ();
		// initWait counts frames. With waitFrames at 1, frame 0 only increments the counter, frame
		// 1 repositions the table and recenters, and after that the counter stops at 2.
		if(initWait <= waitFrames){
			if(initWait == waitFrames){
				table.Reposition();
				refresh();
			}
			initWait++;
		}
	}

	public static SelectLevelGui create(string[] levels, OnSelection onSelection){
		GameObject go = (GameObject)Instantiate (Resources.Load ("Gui/SelectLevelGui"));
		SelectLevelGui slg = go.GetComponent<SelectLevelGui> ();
		slg.levels = levels;
		slg.onSelectionDelegate = onSelection;

		// The shared array is replaced, so any earlier instance now indexes these buttons.
		buttons = new SelectLevelGuiButton[levels.Length];

		int i=0;
		foreach (string level in levels) {
			SelectLevelGuiButton slgb = SelectLevelGuiButton.create(slg.buttonsContainer,level,slg.onSelectionEvent);
			slgb.GetComponent<UIWidget>().UpdateAnchors();

			slgb.gameObject.name = i.ToString();

			SimpleGameMenuButtonBehaviour sgmbb = slgb.GetComponent<SimpleGameMenuButtonBehaviour>();
			sgmbb.masterSelector = slg.selector;
			sgmbb.setOnClick(delegate {
				slgb.clickEvent();
			});
			buttons[i] = slgb;

			i++;
		}
		
		// Moving left past the first button wraps to the last, and moving right past the last
		// wraps to the first.
		slg.selector.outOfBoundLeft = (UISelectButtonWithKeys selector) => {
			selector.enableSelector(buttons.Length-1,0);
		};
		
		slg.selector.outOfBoundRight = (UISelectButtonWithKeys selector) => {
			selector.enableSelector(0,0);
		};

		// Every button sits in one row, so the column count equals the number of levels.
		slg.selector.columns = buttons.Length;
		
		if(buttons.Length > 0)
				slg.centerOnChild.CenterOn (buttons [0].transform);
		return slg;
	}
	
	void onSelectionEvent(string level){
		if(onSelectionDelegate != null)
			onSelectionDelegate (level);
	}

	//giusto per inizializzare bene la gui, se non lo si chiama la gui partirebbe con scroll scorretto
	void Start(){
		table = GetComponentInChildren<UITable>();
		refresh ();
	}
	
	void refresh(){
		// An empty level list returns here, before any indexing into the array.
		if(levels.Length == 0)
			return;
		// Clamping keeps the index inside the array even when the selector reports a position
		// outside the row.
		int selectedI = Mathf.Clamp (selector.selectedI, 0, buttons.Length - 1);
		centerOnChild.CenterOn(buttons [selectedI].transform);
		infoLabel.text = CatalogManager.Self["LVL_"+buttons[selectedI].level+"_Description"];
	}
}
