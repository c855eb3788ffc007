using UnityEngine;

/// <summary>
/// Defines valid game states for this game and specific game rules
/// </summary>
public class ActiveGameManager : EvilGameManager
{
	public ActiveGameManager()
	{
	}


	/// <summary>
	/// Called just before a game (i.e. not the menu) is started
	/// </summary>
	public override void beforeGameInit()
	{		
	}
	
	/// <summary>
	/// Called just after the game is loaded, game objects are instanced but not Init()'d and gameplay is not started
	/// </summary>
	public override void afterGameInit()
	{	
	}

	/// <summary>
	/// Tells the game manager the valid states for your game
	/// </summary>
	public override void initGameStates()
	{
		// The names are exact keys for changeToState. Callers must use them as written here,
		// including "Disclamer".
		gameStates.addState(new State_Intro(), "Intro");
		gameStates.addState(new State_AttractMode(), "AttractMode");
		gameStates.addState(new State_AttractModeVideo(), "AttractModeVideo");
		gameStates.addState(new State_MainMenu(), "MainMenu");
		gameStates.addState(new State_PlayMenu(), "PlayMenu");
		gameStates.addState(new State_StoreMenu(), "StoreMenu");
		gameStates.addState(new State_SelectCharacter(), "SelectCharacter");
		gameStates.addState(new State_SelectLevel(), "SelectLevel");
		gameStates.addState(new State_WorldMap(), "WorldMap");
		gameStates.addState(new State_SceneEditor(), "SceneEditor");
		gameStates.addState(new State_Game(), "Game");
		gameStates.addState(new State_Scores(), "Scores");
		gameStates.addState(new State_Options(), "Options");
		gameStates.addState(new State_VideoOptions(), "VideoOptions");
		gameStates.addState(new State_AudioOptions(), "AudioOptions");
		gameStates.addState(new State_Disclamer(), "Disclamer");
		gameStates.addState(new State_ChallengeComplete(), "ChallengeComplete");
		gameStates.addState(new State_LoadMenu(), "LoadMenu");
	}

	/// <summary>
	/// Starting call, called when the game is booted and where you should begin your game
	/// </summary>
	public override void startGame()
	{
		// "Intro" must match a state registered in initGameStates.
		Console.log("Welcome to Super Cane Magic ZERO!");

		// jump right to whatever state you want your game to start in
		gameStates.changeToState("Intro");
	}
}
