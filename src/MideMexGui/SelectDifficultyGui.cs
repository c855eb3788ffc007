/*
 * Shows four difficulty options above a menu row with accept and cancel buttons. It reports the
 * chosen index, or a cancel, through the caller's callbacks and then destroys itself. Two keyboard
 * selectors share focus: selectors[0] covers the difficulty options and selectors[1] covers the
 * menu row. Moving past the bottom of the first, or the top of the second, hands focus to the
 * other. Choosing an option stores its index and marks only that button, and confirming passes the
 * stored index to onComplete.
 */
using UnityEngine;
public class SelectDifficultyGui : MonoBehaviour {
	public Transform difficultyContainer;
	public Transform menuContainer;
	public SimpleGameMenuButtonBehaviour acceptButton;
	public SimpleGameMenuButtonBehaviour cancelButton;


	private OnComplete	onComplete;
	private OnCancel	onCancel;
	private SelectDifficultyButton[] buttons;
	private UISelectButtonWithKeys[] selectors;
	private int difficulty;


	public delegate void OnComplete(int difficulty);
	public delegate void OnCancel();

	public static SelectDifficultyGui create(OnComplete onComplete, OnCancel onCancel){
		GameObject go 	= 	Instantiate((GameObject)Resources.Load("GuiPrefabs/SelectDifficultyGui"));
		SelectDifficultyGui sdg = go.GetComponent<SelectDifficultyGui>();
		sdg.onComplete = onComplete;
		sdg.onCancel = onCancel;

		sdg.acceptButton.setOnClick((GameObject sender) => {
			sdg.onConfirmButton();
		});

		sdg.cancelButton.setOnClick((GameObject sender) => {
			sdg.onCancelButton();
		});

		return sdg;
	}

	// Use this for initialization
	void Start () {
		// The order of this array matters, because the out-of-bound handlers and every focus
		// switch below index it directly.
		selectors = new UISelectButtonWithKeys[2];
		selectors[0] = difficultyContainer.GetComponent<UISelectButtonWithKeys>();
		selectors[1] = menuContainer.GetComponent<UISelectButtonWithKeys>();

		//Inizializza i bottoni differenti per la difficoltà
		buttons = new SelectDifficultyButton[4];
		for(int i=0;i<=3;i++){
			// Container child i+1 holds difficulty index i, so child "2" gets index 1.
			buttons[i] = SelectDifficultyButton.create(difficultyContainer.FindChild((i+1).ToString()),i,new SelectDifficultyButton.OnSelection(onDifficultySelection));

			SimpleGameMenuButtonBehaviour sgmbb = buttons[i].GetComponent<SimpleGameMenuButtonBehaviour>();
			sgmbb.masterSelector = selectors[0];
		}
		selectors [0].restart ();
		selectors [0].select (0, 1, false);
		// Only the difficulty row starts with focus.
		selectors [1].disableSelector();

		selectors[0].outOfBoundBottom = (UISelectButtonWithKeys selector) => {
			selectors [0].disableSelector();
			selectors [1].enableSelector();
		};

		selectors[1].outOfBoundTop = (UISelectButtonWithKeys selector) => {
			selectors [1].disableSelector();
			selectors [0].enableSelector();
			selectors [0].select(0,3,false);
		};

		// Index 1 is preselected, so confirming without making a choice yields 1.
		onDifficultySelection (1);
	}

	/// <summary>
	/// Focus moves back to the difficulty row. All four buttons are reset before one is enabled, so
	/// exactly one confirmation texture shows.
	/// </summary>
	private void onDifficultySelection(int _difficulty){
		selectors [1].disableSelector();
		selectors [0].enableSelector();
		difficulty = _difficulty;
		foreach(SelectDifficultyButton sdb in buttons){
			sdb.reset();
		}
		buttons [difficulty].enable ();
	}

	public void onCancelButton(){
		selectors [0].disableSelector();
		selectors [1].enableSelector();
		if (onCancel != null)
			onCancel ();
		close ();
	}

	/// <summary>
	/// The callback runs before close. Unity's Destroy takes effect only after the current frame,
	/// so the object is still alive during the callback.
	/// </summary>
	public void onConfirmButton(){
		selectors [0].disableSelector();
		selectors [1].enableSelector();
		if (onComplete != null)
			onComplete (difficulty);
		close ();
	}

	private void close(){
		Destroy (gameObject);
	}

	void Update(){
		// A Cancel press from the system player or from any playing player closes the picker. The
		// return prevents a second sound and a second callback in the same frame.
		if (Rewired.ReInput.players.SystemPlayer.GetButtonDown ("Cancel")) {
			EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
			onCancelButton ();
			return;
		}
		foreach (GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers) {
			if (pe.playerRewiredInput.GetButtonDown ("Cancel")) {
				EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
				onCancelButton ();
				return;
			}
		}
	}
}
