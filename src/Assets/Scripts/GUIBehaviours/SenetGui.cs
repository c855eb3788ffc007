/*
 * Runs the character-select screen. A controller pressing Confirm or Start joins a slot through
 * GamePlayManager, and each joined slot browses characters with the horizontal menu axis, locks
 * one with Confirm and backs out with Cancel. LateUpdate polls each slot's Rewired player, and
 * joiningPlayers counts slots that have joined but not locked a character. Once enough slots are
 * locked and none is pending, a countdown runs and then fires the completion callback once.
 * SelectPlayerHintBox wobbles a slot's hint box each time its choice changes.
 */
using UnityEngine;

public class SelectPlayerGui2 : MonoBehaviour 
{
	#region Vars

	public delegate  void OnSelectionComplete();
	
	[HideInInspector]public bool[] selected;
	[HideInInspector]public string[] selectedPrefab;
	

	public UILabel timer;
	private float countdownRemaining = 0;
	private bool countdownStarted;
	/// <summary>
	/// Countdown length in seconds: 1 inside the editor and 3 in a player build.
	/// </summary>
	public int timerCoutdown
	{
		get
		{
			if( Application.isEditor )
				return 1;

			return 3;
		}
	}
	
	public Color disabledColor = Color.black;
	public Texture2D selectionOkTexture; 

	public Texture2D[] deviceTextures;
	public GUICharacterPortrait[] charactersPortraits;
	public UITexture[] playerJoinTextures;
	public Texture2D[] leftArrowTextures;
	public Texture2D[] rightArrowTextures;

	private string[] charactersPrefabs;

	/// <summary>
	/// Starter characters are always offered; unlockable ones follow in this order, but only when
	/// the savegame marks them as unlocked (see Awake).
	/// </summary>
	static string[] starterCharactersPrefabs = 
	{
		"Coso",
		"Cosa",
		"Giancoso",
		"Annacosa",
	};

	static string[] unlockableCharactersPrefabs = 
	{
		"Culocane",
		"Yogurt",
		"Flascio",
		"Mariangiongiangela",
		"NonnoLaser",
		"Pesceman",
		"Evilino",
		"Sio",
		"Daw"

	};
	
	



	/// <summary>
	/// Per-slot index into charactersPrefabs of the character currently shown; selected records
	/// whether that slot has locked it in.
	/// </summary>
	private int[] selections;
	public UITexture[] charactersGui;
	public UITexture[] playersDeviceIcons;
	public UILabel[] charactersHeadLabel;
	public UIWidget[] charactersAuras;
	public UITexture[] playerLeftArrows;
	public UITexture[] playerRightArrows;
	public UIButton[] playerLeftArrowButtons;
	public UIButton[] playerRightArrowButtons;
	public UILabel[] controlHintsLabels;
	public UILabel[] characterDescriptions;

	private OnSelectionComplete onSelectionComplete;
	/// <summary>
	/// Per-slot gate that is true only after a frame with no handled input, so a held stick or
	/// button acts once and must be released before it acts again. It stays false while the slot is
	/// locked.
	/// </summary>
	private bool[] acceptInput;
	#endregion

	#region StaticInterface


	/// <summary>
	/// Instantiates the Gui/SelectPlayerGui2 prefab under the GUI root and stores the callback that
	/// LateUpdate invokes when the countdown ends.
	/// </summary>
	public static SelectPlayerGui2 create( OnSelectionComplete _onSelectionComplete )
	{
		GameObject g = NGUITools.AddChild( GameOptions.Self.GuiRoot, Resources.Load("Gui/SelectPlayerGui2") as GameObject );
		SelectPlayerGui2 script = g.GetComponent<SelectPlayerGui2>();
		script.onSelectionComplete = _onSelectionComplete;

		return script;
		
	}
	#endregion
	#region MessagesCallbacks

	/// <summary>
	/// Counts slots that have joined but not locked a character; the countdown can only run while
	/// this is zero.
	/// </summary>
	private int joiningPlayers = 0;
	void playerJoined( int teamSlotNumber, Rewired.Controller joinedController )
	{
		joiningPlayers++;

		EvilAudioManager.Self.PlaySFX( "GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop );

		playerJoinTextures[teamSlotNumber].gameObject.SetActive( false );
		charactersPortraits[teamSlotNumber].gameObject.SetActive( true );

		// deviceTextures holds 0 for an empty slot, 1 for keyboard and 2 for joystick. Joystick
		// ids are shown one-based, so id 0 reads as controller 1, and other controller types leave
		// the icon and hint unchanged.
		switch( joinedController.type )
		{
			case Rewired.ControllerType.Keyboard:
				playersDeviceIcons[teamSlotNumber].mainTexture = deviceTextures[1];
				controlHintsLabels[teamSlotNumber].text = CatalogManager.Self["KEYBOARD"];
				break;
				
			case Rewired.ControllerType.Joystick:
				playersDeviceIcons[teamSlotNumber].mainTexture = deviceTextures[2];
				controlHintsLabels[teamSlotNumber].text = CatalogManager.Self["CONTROLLER"] + " " + (joinedController.id+1);
				break;
		}

	}

	void playerSelectedChar( int teamSlotNumber )
	{
		joiningPlayers--;
		selected[teamSlotNumber] = true;
		selectedPrefab[teamSlotNumber] = charactersPrefabs[ selections[teamSlotNumber] ];
		acceptInput[teamSlotNumber] = false;
		
		
		EvilAudioManager.Self.PlaySFX( "GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop );


		//Check reassignation
		for( int i = 0; i < GameOptions.Self.numberOfPlayers; i++ )
		{
			if( i == teamSlotNumber )
				continue;

			// Any other slot showing the same character is pushed forward. selectNext skips
			// characters held by locked slots, so that slot lands on a free one.
			if( selections[i] == selections[ teamSlotNumber ] )
					selectNext( i );
		}

		charactersPortraits[teamSlotNumber].characterAnimator.triggerCheer();


	}

	/// <summary>
	/// Unlocks the slot's choice and counts it as pending again, which stops the countdown until
	/// the slot is locked again.
	/// </summary>
	void playerUndoneCharSelection( int teamSlotNumber )
	{
		joiningPlayers++;
		selected[teamSlotNumber] = false;
		selectedPrefab[teamSlotNumber] = string.Empty;

		EvilAudioManager.Self.PlaySFX( "GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop );

		

	}

	void playerLeft( int teamSlotNumber )
	{

		joiningPlayers--;

		EvilAudioManager.Self.PlaySFX( "GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop );


		playerJoinTextures[teamSlotNumber].gameObject.SetActive( true );
		charactersPortraits[teamSlotNumber].gameObject.SetActive( false );

		// Index 0 is the empty-device icon.
		playersDeviceIcons[teamSlotNumber].mainTexture = deviceTextures[0];
		controlHintsLabels[teamSlotNumber].text = string.Empty;

	}
	#endregion

	#region MonobehaviourMessages
	void Awake()
	{
		// Each Confirm or Start from any controller tries to take a free slot. tryToAddNewPlayer
		// returns -1 when no slot is given, and then nothing changes.
		RewiredControllerListener.create( this.gameObject, new System.Collections.Generic.List<string>() { "Confirm", "Start" }, ( Rewired.Controller sourceController, string actionListened ) =>
		{

					

			int joinedSlot = GamePlayManager.Self.tryToAddNewPlayer( sourceController );

			if( joinedSlot != -1 )
			{
				playerJoined( joinedSlot, sourceController );
			}
		

		}).listenerActivated = true;


		selections = new int[ GameOptions.Self.numberOfPlayers ];

		selectedPrefab = new string[ GameOptions.Self.numberOfPlayers ];

		selected = new bool[ GameOptions.Self.numberOfPlayers ];

		acceptInput = new bool[ GameOptions.Self.numberOfPlayers ];

		// These arrays are rebuilt from the arrow textures' UIButton components, so values set in
		// the inspector are replaced.
		playerLeftArrowButtons = new UIButton[ GameOptions.Self.numberOfPlayers ];
		playerRightArrowButtons = new UIButton[ GameOptions.Self.numberOfPlayers ];
		for( int i = 0; i < GameOptions.Self.numberOfPlayers; i++ )
		{

			// Slots start on distinct characters, with slot i on index i.
			selections[i] = i;
			selected[i] = false;
			acceptInput[i] = false;
			playerLeftArrowButtons[i] = playerLeftArrows[i].GetComponent<UIButton>();
			playerRightArrowButtons[i] = playerRightArrows[i].GetComponent<UIButton>();
		}



		// The offered list is the starters followed by the unlocked characters; for example, four
		// starters plus two unlocked characters give indices 0 to 5.
		System.Collections.Generic.List<string> chars = new System.Collections.Generic.List<string> (starterCharactersPrefabs);

		foreach( string unlockableCharcter in unlockableCharactersPrefabs )
		{
			if( TorletraProfileSavegame.hasCharacterBeenUnlocked( unlockableCharcter ) )
				chars.Add( unlockableCharcter );
		}

		charactersPrefabs = chars.ToArray();


		foreach( System.Collections.Generic.KeyValuePair<int, GamePlayManager.PlayerEntity> kvp in GamePlayManager.Self.activeGamePlayers )
		{
			// Each active player gets the character whose index equals its slot key, and that
			// index is recorded as the slot's selection.
			kvp.Value.selectedCharacter = charactersPrefabs[ kvp.Key ];
			for( int i = 0; i < charactersPrefabs.Length; i++ )
			{
				if( charactersPrefabs[i] == kvp.Value.selectedCharacter )
				{
					selections[kvp.Key] = i;
					break;
				}
			}
		}

	}


	// Update is called once per frame
	public int tmpActiveChars;
	void LateUpdate () 
	{
		// While the console is open, both input and the countdown are frozen.
		if( Console.opened )
			return;

		int activatedChars = 0;
		for( int i = 0; i < GameOptions.Self.numberOfPlayers; i ++ )
		{
			if( selected[i] )
				activatedChars++;
		}



		// The countdown needs at least minimumPlayersInMode locked slots and no pending joiner;
		// otherwise it resets and the prompt is shown.
		if( activatedChars >= State_SelectCharacter.minimumPlayersInMode && joiningPlayers == 0 )
		{
			if( !countdownStarted )
			{
				countdownRemaining = timerCoutdown;
				countdownStarted = true;
			}
			else
			{
				// The callback fires on the first frame after the remaining time reaches zero and
				// is then cleared, so later frames in this state call nothing.
				if( countdownRemaining <= 0 )
				{
					countdownRemaining = 0f;
					if( onSelectionComplete != null )
						onSelectionComplete.Invoke();

					onSelectionComplete = null;

				}
				else
				{
					countdownRemaining -= EvilTimer.deltaTime();

					// Shows the remaining time rounded to whole seconds and kept in 0..3; for
					// example, 2.6 shows 3 and 0.4 shows 0.
					timer.text = CatalogManager.Self["STARTING_IN"] + " " + Mathf.Clamp( Mathf.RoundToInt( countdownRemaining ), 0, 3 );
				}


			}
		}
		else
		{
			countdownStarted = false;
			timer.text = CatalogManager.Self["SELECT_A_CHARACTER"];
		}


		for( int i = 0; i < GameOptions.Self.numberOfPlayers; i++ )
		{
			Rewired.Player player = Rewired.ReInput.players.GetPlayer( i );

			if( selected[i] )
				acceptInput[i] = false;

			// GetButtonUp fires on release, and Confirm only locks the slot if the previous frame
			// left the gate open.
			if( player.GetButtonUp( "Confirm" ) )
			{
				if( acceptInput[i] )
					playerSelectedChar( i );
				
			}
			else if( player.GetButtonUp( "Cancel" ) )
			{
				// Cancel on a locked slot only unlocks it; on an unlocked slot the player leaves
				// and its controller is released.
				acceptInput[i] = false;


				// Came back from selected state?
				if( selected[i] )
				{
					playerUndoneCharSelection( i );
				}
				else
				{
					playerLeft( i );
					GamePlayManager.Self.deassignPlayerController( player.id );
				}


			}
			else if( player.GetAxis( "Menu Horizontal" ) > 0.3f )
			{
				// Pushing past 0.3 on the axis changes the character once and restarts the
				// countdown. The gate then stays closed until the stick returns near center.
				if( acceptInput[i] )
				{
					selectNext( i );
					EvilAudioManager.Self.PlaySFX( "GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop );
					countdownStarted = false;
				}

				acceptInput[i] = false;
					
			}
			else if( player.GetAxis( "Menu Horizontal" ) < -0.3f )
			{
				if( acceptInput[i] )
				{
					selectPrev( i );
					EvilAudioManager.Self.PlaySFX( "GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop );
					countdownStarted = false;
				}

				acceptInput[i] = false;

			}
			else if( player.GetAxis( "Menu Vertical" ) > 0.3f )
			{
				// Vertical input changes nothing here but still keeps the gate closed.
				acceptInput[i] = false;
			}
			else if( player.GetAxis( "Menu Vertical" ) < -0.3f )
			{
				acceptInput[i] = false;
			}
			else
				acceptInput[i] = true;


		}


		updateCharactersGui();


	}
	#endregion
	/// <summary>
	/// Button hooks for slots 1 to 4 that change the character and restart the countdown, as the
	/// stick does.
	/// </summary>
	public void selectNext1()
	{
		selectNext( 0 );
		countdownStarted = false;
	}
	
	public void selectNext2()
	{
		selectNext( 1 );
		countdownStarted = false;
	}
	
	public void selectNext3()
	{
		selectNext( 2 );
		countdownStarted = false;
	}
	
	public void selectNext4()
	{
		selectNext( 3 );
		countdownStarted = false;
	}
	
	public void selectPrev1()
	{
		selectPrev( 0 );
		countdownStarted = false;
	}
	
	public void selectPrev2()
	{
		selectPrev( 1 );
		countdownStarted = false;
	}
	
	public void selectPrev3()
	{
		selectPrev( 2 );
		countdownStarted = false;
	}
	
	public void selectPrev4()
	{
		selectPrev( 3 );
		countdownStarted = false;
	}
	
	/// <summary>
	/// Button hooks that lock the character for slots 1 to 4.
	/// </summary>
	public void select1()
	{
		select( 0 );
	}
	
	public void select2()
	{
		select( 1 );
	}
	
	public void select3()
	{
		select( 2 );
	}
	
	public void select4()
	{
		select( 3 );
	}

	/// <summary>
	/// Locks slot i like playerSelectedChar, but joiningPlayers is only decremented when the slot
	/// was not already locked, so repeated clicks count once.
	/// </summary>
	void select( int i )
	{
		if( charactersPortraits [ i ].characterAnimator != null )
			charactersPortraits [ i ].characterAnimator.triggerCheer ();

		if( !selected[i] )
			joiningPlayers--;
		selected[i] = true;
		selectedPrefab[i] = charactersPrefabs[ selections[i] ];
		acceptInput[i] = false;
		
		
		EvilAudioManager.Self.PlaySFX( "GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop );


		//Check reassignation
		for( int j = 0; j < GameOptions.Self.numberOfPlayers; j++ )
		{
			if( j == i )
				continue;

			if( selections[j] == selections[ i ] )
				selectNext( j );
		}
	}

	/// <summary>
	/// Steps slot i forward with wraparound until it lands on a character no other locked slot
	/// holds. Unlocked slots' choices are not checked, so two browsing slots may show the same one.
	/// For example, with 6 characters, index 5 goes to 0, and if a locked slot holds 0 it goes on
	/// to 1.
	/// </summary>
	void selectNext( int i )
	{
		bool selecting;
		do
		{
			selections[i] = ( selections[i] + 1 )%charactersPrefabs.Length;
			selecting = false;	
			for( int j = 0; j < GameOptions.Self.numberOfPlayers; j++ )
			{
				if( j == i )
					continue;

				if( selected[j] )
				{
					if( selections[i] == selections[j] )
						selecting  = true;
				}
			}



		}
		while( selecting );


		// Animates the right arrow and wobbles the hint box as feedback.
		playerRightArrows[i].GetComponent<SelectPlayerArrow>().move();
		characterDescriptions[i].transform.parent.GetComponent<SelectPlayerHintBox>().move();

	}
	
	void selectPrev( int i )
	{
		bool selecting;
		do
		{
			selections[i] = selections[i] - 1;

						
			// Wraps from index 0 to the last index.
			if( selections[i] < 0 )
				selections[i] = charactersPrefabs.Length - 1;
			
			
			selecting = false;

			for( int j = 0; j < GameOptions.Self.numberOfPlayers; j++ )
			{
				if( j == i )
					continue;
				
				if( selected[j] )
				{
					if( selections[i] == selections[j] )
						selecting  = true;
				}
			}



		}
		while( selecting );


		playerLeftArrows[i].GetComponent<SelectPlayerArrow>().move();
		characterDescriptions[i].transform.parent.GetComponent<SelectPlayerHintBox>().move();


	}

	/// <summary>
	/// Refreshes each slot's widgets from selections and selected. It also writes the shown
	/// character to the GamePlayManager entry keyed by the slot index.
	/// </summary>
	void updateCharactersGui()
	{
		for( int i = 0; i < GameOptions.Self.numberOfPlayers; i++ )
		{
			GamePlayManager.Self.activeGamePlayers[i].selectedCharacter = charactersPrefabs[ selections[i] ];

			// A joined slot shows the localized name and its name + "_HINT" text; an empty slot
			// hides the hint box and shows the join prompt instead.
			if( charactersPortraits[i].gameObject.activeSelf )
			{

				characterDescriptions[i].transform.parent.gameObject.SetActive( true );
				charactersHeadLabel[i].text = CatalogManager.Self[ charactersPrefabs[ selections [ i ] ] ];

				characterDescriptions[i].text = CatalogManager.Self[ charactersPrefabs[ selections [ i ] ] + "_HINT" ];
			}
			
			else
			{
				characterDescriptions[i].transform.parent.gameObject.SetActive( false );
				charactersHeadLabel[i].text = string.Empty;

				controlHintsLabels[i].text = string.Empty;
				characterDescriptions[i].text = CatalogManager.Self[ "PRESS_TO_JOIN" ];
			}
				
			
			
			charactersPortraits[ i ].character = charactersPrefabs[ selections[ i ] ];
			// Portrait equipment comes from the character's saved inventory when one exists, and
			// from its starting equipment list otherwise.
			GameUnitEditorSavedata savePlayer = State_Game.gameplay.getPlayerFromSavegame( charactersPrefabs[ selections[ i ] ] );
			if( savePlayer != null )
			{
				foreach( InventorySavedata.Container container in savePlayer.inventory.containers )
				{
					// Only the container named Equipment is used, and empty slots and items whose
					// blueprint prefab fails to load are skipped.
					if( container.name == "Equipment" )
					{
						
						CharacterPreset.Equipment newEquipment = new CharacterPreset.Equipment();
						foreach( string itemId in container.slotsGameUnitIds )
						{
							if( itemId == null )
								continue;
								
								
							string equipBlueprintPrefabName = GameUnitFactory.getBlueprintPrefabName( itemId );
								
							GameObject item = ( GameObject )Resources.Load( equipBlueprintPrefabName );
							if( item != null )
								newEquipment.add( itemId, item.GetComponent<EquipmentBehaviour>().preset );
						}
						
						charactersPortraits[i].equipment = newEquipment;
					}
				}
			}
			else
			{
				CharacterPreset.Equipment newEquipment = new CharacterPreset.Equipment();
				System.Collections.Generic.List<string> equipment = CharacterController.getGuStartingEquip( charactersPrefabs[ selections[ i ] ] );
				// When there is no starting list, the portrait keeps whatever equipment it already
				// had.
				if( equipment != null )
				{
					foreach( string itemId in equipment )
					{

						string equipBlueprintPrefabName = GameUnitFactory.getBlueprintPrefabName( itemId );
						
						GameObject item = ( GameObject )Resources.Load( equipBlueprintPrefabName );
						if( item != null )
							newEquipment.add( itemId, item.GetComponent<EquipmentBehaviour>().preset );
					}
					
					charactersPortraits[i].equipment = newEquipment;

				}


				
				
			}

			// Unlocked slots are tinted disabledColor and have their aura off; locked ones are
			// white with the aura on.
			if( !selected[i] )
			{
				charactersGui[i].color = disabledColor;
			}
			else
			{
				charactersGui[i].color = Color.white;
			}
				

			if( charactersAuras[i].enabled && !selected[ i ])
				charactersAuras[i].enabled = false;
			
			if( !charactersAuras[i].enabled && selected[ i ])
				charactersAuras[i].enabled = true;



			// Arrow textures at index 1 are used when the slot cannot browse (empty or locked),
			// and index 0 is used while browsing.
			if( !charactersPortraits[i].gameObject.activeSelf || selected[ i ] )
			{
				playerLeftArrows[i].mainTexture = leftArrowTextures[1];
				playerRightArrows[i].mainTexture = rightArrowTextures[1];
			}
			else
			{
				playerLeftArrows[i].mainTexture = leftArrowTextures[0];
				playerRightArrows[i].mainTexture = rightArrowTextures[0];
			}
		}


	}
}



/// <summary>
/// Wobbles its transform around the z axis for 0.3 s after each move call, then eases back to the
/// rotation it had at Start.
/// </summary>
public class SelectPlayerHintBox : MonoBehaviour
{
	float startRotation;
	void Start()
	{
		startRotation = transform.localRotation.eulerAngles.z;
	}
	

	float lastMovement = 0f;
	float sign = 1;
	void Update()
	{
		if( Time.time - lastMovement > 0.3f )
		{
			// After 0.3 s, each frame moves a fraction of deltaTime·20 of the way back to the
			// start angle.
			transform.localRotation = Quaternion.Lerp( transform.localRotation, Quaternion.Euler( 0f, 0f, startRotation ), Time.deltaTime * 20 );
		}			
		else
		{
			// The angle is 2·sin(20·t) degrees; for example, at t = 0.08 s, sin(1.6) ≈ 1.0 gives
			// about 2 degrees. The sign flips on every move, so successive wobbles start in
			// opposite directions.
			float angle = Mathf.Sin( ( Time.time - lastMovement ) * 20 ) * 2 ;

			transform.localRotation = Quaternion.Euler( 0f, 0f, angle * sign );
		}
	}

	public void move()
	{
		lastMovement = Time.time;
		sign = -sign;
	}
}
