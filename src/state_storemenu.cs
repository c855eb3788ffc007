/*
 * Store state: it plays the shop music, opens the background and builds a StoreMenuGui whose close
 * callback acts as Back, returning to PlayMenu. When the transition starts, all four selectors of
 * the GUI are flagged as changing. When it ends, the background is closed and the GUI destroyed.
 */
using UnityEngine;

public class State_StoreMenu: MenuState
{
	
	StoreMenuGui gui;
	
	public State_StoreMenu()
	{
	}
	
	//=================================
	
	EvilGuiImage logo;
	public static bool loaded = false;
	
	override public void resetState()
	{
		changingState = false;
	}
	
	override public void onStateEnter()
	{
		EvilAudioManager.Self.setListeningCamera(Camera.main);
		EvilAudioManager.Self.PlayMusic("ShopMusic", true);
		
		BackgroundGui.open();
		
		changingState = false;
	
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.BackInCubic);
		
		createGUI();
	}
	
	override public void onStateExit()
	{
		destroyGUI();
	}
	
	override public void onStateAdded()
	{

	}
	
	//=================================
	
	public void createGUI()
	{
		// The GUI's close callback goes through back_CB, so it gets the same changingState guard
		// as the Back input.
		this.gui = StoreMenuGui.create ( delegate(){
			this.back_CB(null);
		});
	}
	
	override public void back_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("PlayMenu");
	}
	
	protected override void changeStateBegin()
	{
		
		this.gui.selector.menuStateIsChanging = true;
		this.gui.itemsSelector.menuStateIsChanging = true;
		this.gui.bottomSelector.menuStateIsChanging = true;
		this.gui.tabsSelector.menuStateIsChanging = true;
	}

	protected override void changeStateEnd()
	{
		BackgroundGui.close();
		this.gui.destroy();
	}

	public void destroyGUI()
	{
		if (this.gui != null)
			this.gui.destroy ();
	}
}
