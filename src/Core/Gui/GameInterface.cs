/*
 * Base class for per-player interface screens. Assigning ownerPlayerEntity stores the owner and,
 * for joystick owners only, shows the previous and next controller cyclers with localized labels;
 * the input and controller accessors read through the stored owner. Subclasses override
 * closeCalled to decide on closing and closeInterface to tear down. The static helpers destroy or
 * pre-create the singleton interfaces.
 */
using UnityEngine;

public abstract class GameInterface : MonoBehaviour {
	public delegate void OnCloseResponse();

	[HideInInspector]
	public GameInterfaceTypes interfaceType;

    public GameObject		leftControllerCycler;
    public GameObject		rightControllerCycler;

    public UILabel		leftControllerCyclerLabel;
    public UILabel		rightControllerCyclerLabel;

	private GamePlayManager.PlayerEntity	_ownerPlayerEntity;
	/// <summary>
	/// Cyclers and labels are optional, and null references are skipped.
	/// </summary>
	public GamePlayManager.PlayerEntity ownerPlayerEntity{
		set{
			_ownerPlayerEntity = value;
			if( leftControllerCycler != null ){
				if( _ownerPlayerEntity.controllerType == Rewired.ControllerType.Joystick ){
					leftControllerCycler.SetActive(true);
					if( leftControllerCyclerLabel != null ){
						leftControllerCyclerLabel.text = CatalogManager.Self["PREVIOUS_INTERFACE", _ownerPlayerEntity];
					}
				}else{
					leftControllerCycler.SetActive(false);
				}
			}
			if( rightControllerCycler != null ){
				if( _ownerPlayerEntity.controllerType == Rewired.ControllerType.Joystick ){
					rightControllerCycler.SetActive(true);
					if( rightControllerCyclerLabel != null ){
						rightControllerCyclerLabel.text = CatalogManager.Self["NEXT_INTERFACE", _ownerPlayerEntity];
					}
				}else{
					rightControllerCycler.SetActive(false);
				}
			}
		}
		get{
			return _ownerPlayerEntity;
		}
	}
	
	public Rewired.Player ownerInputPlayer{ 
		get{
			return ownerPlayerEntity.playerRewiredInput;
		} 
	}
	
	public PlayerController ownerPlayerController{ 
		get{ 
			return ownerPlayerEntity.playerController;
		} 
	} 
	/// <summary>
	/// The default confirms right away and returns true; onCloseAborted is never called here.
	/// </summary>
	public virtual bool closeCalled( bool usedGenericCancel, OnCloseResponse onCloseConfirmed, OnCloseResponse onCloseAborted = null ){
		// Do your checks and call either the confirm or cancel methods
		// onBack closes the gui by default
		if( onCloseConfirmed != null ){
			onCloseConfirmed();
		}
		return true;

	}

	/// <summary>
	/// Shows the mouse cursor if any playing player uses the keyboard, stopping at the first match.
	/// </summary>
	public virtual void closeInterface(){
		foreach( GamePlayManager.PlayerEntity p in GamePlayManager.Self.playingPlayers ){
			if( p.playerController.isUsingKeyboard ){
				MouseManager.Self.ShowCursor();
				return;
			}
		}
	}

	public static void destroyAllInterfaces(){
		if( JournalInterface.self != null )
			DestroyImmediate( JournalInterface.self.gameObject );

		if( BeliefsInterface.self != null )
			DestroyImmediate( BeliefsInterface.self.gameObject );
			
		if( SCMInventory.self != null )
			DestroyImmediate( SCMInventory.self.gameObject );

		if( MinimapGui.self != null )
			DestroyImmediate( MinimapGui.self.gameObject );
	}

	/// <summary>
	/// Creates each missing interface for the first playing player and closes it straight away, so
	/// playingPlayers must be non-empty.
	/// </summary>
	public static void precacheAllInterfaces(){
		if( JournalInterface.self == null ){
			JournalInterface.create( GamePlayManager.Self.playingPlayers[0] );
			JournalInterface.self.closeInterface();
		}
		if( BeliefsInterface.self == null ){
			BeliefsInterface.create( GamePlayManager.Self.playingPlayers[0] );
			BeliefsInterface.self.closeInterface();
		}

		if( MinimapGui.self == null ){
			MinimapGui.create( GamePlayManager.Self.playingPlayers[0] );
			MinimapGui.self.closeInterface();
		}
	}
}
