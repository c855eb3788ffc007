using UnityEngine;

/// <summary>
/// The journal interface: a page of the player interfaces, opened for one player at a time and kept
/// (hidden) between openings.
/// </summary>
public class JournalInterface : GameInterface {

	public static JournalInterface self;

	public static JournalInterface create( GamePlayManager.PlayerEntity ownerPlayerEntity ){
		if( self == null ){
			self = NGUITools.AddChild( GameOptions.Self.GuiRoot, Resources.Load("JournalInterface") as GameObject ).GetComponent<JournalInterface>();
		}else{
			self.gameObject.SetActive( true );
		}
		self.ownerPlayerEntity = ownerPlayerEntity;
		self.interfaceType = GameInterfaceTypes.Journal;
		return self;
	}

	public override void closeInterface(){
		base.closeInterface();
		gameObject.SetActive( false );
	}
}
