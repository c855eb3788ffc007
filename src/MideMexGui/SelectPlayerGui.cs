/*
 * Runs a character-select grid where each of playerNumber players joins, moves a cursor over the
 * slots, and locks or releases a slot with its P<n>_ inputs. Per-player arrays, all sized in
 * Start, hold each cursor's column and row, the join and lock state, the chosen prefab name and an
 * input latch. LateUpdate counts locked players and starts a countdown once two or more have
 * locked. When the countdown passes zero it calls the completion callback and disables the
 * component. The latch accepts one action per press, because any held input clears it.
 */
using UnityEngine;

public class SelectPlayerGui : MonoBehaviour {

	public delegate void OnSelectionComplete();

	public int columns = 1;
	public int playerNumber = 1;
	/// <summary>
	/// The callback fires once elapsed whole seconds exceed this value. With 9, that is at 10
	/// seconds.
	/// </summary>
	public int timerCoutdown = 9;
	public UIWidget[] slots;
	private int[] currentColumn;
	private int[] currentRow;
	public UIWidget cursor;
	private UIWidget[] cursors;
	public bool[] selected;
	public bool[] activePlayers;
	public string[] selectedPrefab;
	public Color[] colors;
	public Texture2D[] textures;


	public UILabel timer;



	private float startTime;
	private bool countdownStarted;



	private OnSelectionComplete onSelectionComplete;
	public static SelectPlayerGui create(OnSelectionComplete _onSelectionComplete){
		GameOptions options = GameOptions.Self;
		GameObject parent = options.GuiRoot;
		
		GameObject gobj = NGUITools.AddChild (parent, (GameObject)Resources.Load ("Gui/SelectPlayerGui"));
		
		SelectPlayerGui gui = gobj.GetComponent<SelectPlayerGui> ();
		gui.onSelectionComplete = _onSelectionComplete;
		
		return gui;
	}


	/// <summary>
	/// The latch is set only on a frame with no input, so a held button or direction acts once.
	/// </summary>
	private bool[] acceptInput; 
	void Start () {
		startTime = Time.time;

		selectedPrefab = new string[playerNumber];
		activePlayers = new bool[playerNumber];
		selected = new bool[playerNumber];
		acceptInput = new bool[playerNumber];
		cursors = new UIWidget[playerNumber];
		currentColumn = new int[playerNumber];
		currentRow = new int[playerNumber];

		for(int i = 0; i < playerNumber; i++){
			selected[i] = false;
			// Players start on consecutive slots, filled row by row. With 2 columns, player index
			// 2 starts at column 0, row 1.
			this.currentColumn[i] = i%columns;
			this.currentRow[i] = i/columns;
			acceptInput[i] = false;

			// Each player gets a hidden copy of the template cursor with its own texture, so
			// textures needs at least playerNumber entries. A copy appears only when its player
			// joins.
			cursors[i] = NGUITools.AddChild(gameObject, cursor.gameObject).GetComponent<UIWidget>();
			cursors[i].mainTexture = textures[i];
			cursors[i].gameObject.SetActive(false);
		}
		cursor.gameObject.SetActive(false);
	}


	void LateUpdate () {
	
		//Conta quanti hanno selezionato

		int selCount = 0;
		for(int i = 0; i < playerNumber; i++){
			if(selected[i])
				selCount++;
		}

		// startTime is reset only on the frame the count first reaches two, so a third lock does
		// not restart the timer. Dropping below two cancels the countdown and clears the label.
		if(selCount >= 2){
			if(!countdownStarted){
				startTime = Time.time;
				countdownStarted = true;
			}
		}
		else{
			countdownStarted = false;
			timer.text = string.Empty;
		}



		if(countdownStarted){
			int countdown = timerCoutdown - Mathf.FloorToInt(Time.time - startTime);
			if(countdown < 0)
			{
				countdown = 0;
				if(onSelectionComplete != null)
					onSelectionComplete();
				// Disabling the component stops LateUpdate, so the callback fires only once.
				enabled = false;
			}
			timer.text = countdown.ToString();
		}



		for(int i = 0; i < playerNumber; i++){

			string PxPrefix = "P"+(i+1)+"_";

			// The slot index is column + row × columns. For example, column 1, row 2 with 3
			// columns is slot 7.
			SelectPlayerSlot slot = slots[currentColumn[i]+currentRow[i]*columns].GetComponent<SelectPlayerSlot>();
			// cursorSlots must have an entry for every player index.
			UIWidget cursorSlot = slot.cursorSlots[i];
			cursors[i].width = cursorSlot.width;
			cursors[i].height = cursorSlot.height;
			cursors[i].transform.position = cursorSlot.transform.position;

			// Forcing the latch off each frame makes a locked player ignore confirm and movement.
			// Fire2, which does not check the latch, releases the slot.
			if(selected[i])
				acceptInput[i] = false;

			// The first Fire1 press joins the player and shows its cursor. Later presses lock the
			// current slot if it is free, store its prefab name and tint it with the player's
			// color.
			if(EvilInput.GetButton(PxPrefix+"Fire1")){
				if(acceptInput[i]){
					if(!activePlayers[i]){
						activePlayers[i] = true;
						cursors[i].gameObject.SetActive(true);
						acceptInput[i] = false;

						EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
					}
					else if(!slot.selected){		
						selected[i] = true;
						selectedPrefab[i] = slot.prefabName;
						slot.selection(colors[i]);
						acceptInput[i] = false;

						EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
					}
				}
			}
			else if(EvilInput.GetButton(PxPrefix+"Fire2")){

				acceptInput[i] = false;
				if(selected[i]){
					selected[i] = false;
					selectedPrefab[i] = string.Empty;
					slot.deselection();
					
					EvilAudioManager.Self.PlaySFX(")INTERFACCIA", "ahok", EvilAudioManager.LoopType.NoLoop);
				}
			}
			else if(EvilInput.GetAxis(PxPrefix+"Horizontal") < -0.1f){
				if(acceptInput[i]){
					// Negative horizontal input moves to the next column and positive input to the
					// previous one, both wrapping. With 3 columns, negative input at column 2
					// gives column 0.
					currentColumn[i] = (currentColumn[i] + 1)%columns;

					// Players who have not joined still move their hidden cursor, but without
					// sound.
					if(activePlayers[i])
						EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				}
				acceptInput[i] = false;
			}
			else if(EvilInput.GetAxis(PxPrefix+"Horizontal") > 0.1f){
				if(acceptInput[i]){
					currentColumn[i]--;
					if(currentColumn[i] < 0)
						currentColumn[i] = columns-1;
					
					if(activePlayers[i])
						EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);
				}
				acceptInput[i] = false;
			}
			else if(EvilInput.GetAxis(PxPrefix+"Vertical") > 0.1f){
				if(acceptInput[i]){
					// The row count is slots.Length / columns. With 6 slots and 3 columns,
					// positive vertical input at row 1 wraps to row 0.
					currentRow[i] = (currentRow[i] + 1)%(slots.Length/columns);
				}
				acceptInput[i] = false;
			}
			else if(EvilInput.GetAxis(PxPrefix+"Vertical") < -0.1f){
				if(acceptInput[i]){
					currentRow[i]--;
					if(currentRow[i] < 0)
						currentRow[i] = slots.Length/columns-1;
				}
				acceptInput[i] = false;
			}
			else{
				acceptInput[i] = true;
			}
		}
	}
}
