/*
 * Shows the level list for the current State_Game.gameplay and, once a level is picked, stores it
 * and goes to SelectCharacter with "Game" as the following state. Back returns to PlayMenu. As in
 * character selection, changingState stays set from resetState until the fade-in completes. Entry
 * also registers a console command "gameplay" that sets the network mode of the current gameplay.
 */
using System;
using UnityEngine;

public class State_SelectLevel: MenuState
{

	public State_SelectLevel() {}
	
	//=================================
	
	SelectLevelGui selectionPrefab;
	
	//=================================
	override public void back_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("PlayMenu");
	}
	
	//=================================
	
	override public void resetState()
	{
		changingState=true;
	}
	
	override public void onStateEnter()
	{
		EvilAudioManager.Self.setListeningCamera(Camera.main);
		State_MainMenu.playThemeMusic();
		

		Easing.onEasingCompleteDelegate easingComplete = delegate(Easing es) 
		{
			changingState = false;
		};
		
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.Linear).setOnEasingComplete(easingComplete);
		
		createGUI();
		
		// Registered on every entry. Only server, client or none change networkMode; any other
		// parameter is ignored.
		Console.registerCommand("gameplay",
			delegate(string command, string param, string[] parArray) {
					switch (param) {
					case "server":
							State_Game.gameplay.networkMode = NetworkGame.Mode.server;
							break;
					case "client":
							State_Game.gameplay.networkMode = NetworkGame.Mode.client;
							break;
					case "none":
							State_Game.gameplay.networkMode = NetworkGame.Mode.none;
							break;		
					}
				},
			"gameplay [server|client|none]");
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
		
		BackgroundGui.open();
		
		// Depends on a gameplay object having been placed in State_Game.gameplay by PlayMenu
		// before this state is entered.
		string[] list = State_Game.gameplay.getLevelList();

		this.selectionPrefab = SelectLevelGui.create(list,
			delegate(string level){
				this.startGame(level);
			});
	}
	
	public void startGame(string level)
	{
		if(changingState) return;
		
		// The selector is flagged before changingState is set and the transition begins.
		selectionPrefab.selector.menuStateIsChanging = true;
		
		changingState=true;
		
		State_Game.gameplay.level = level;
		State_SelectCharacter.nextState = "Game";
	
		goToState("SelectCharacter");
	}
	
	//=================================
	protected override void changeStateEnd()
	{
		BackgroundGui.close();
		GameObject.Destroy(selectionPrefab.gameObject);
	}
	
	private void destroyGUI()
	{
	}
}
