/*
 * Lets players pick characters, then moves to the state named in the static nextState that the
 * previous menu set. Back goes to onBackState or, if that is null, to PlayMenu. resetState sets
 * changingState, and it is cleared only when the entry fade-in completes, so input is ignored
 * until then. If a file matching *torrent* is found next to the data folder, entry also schedules
 * the delayed quit alert.
 */
using System;
using UnityEngine;
using System.IO;

public class State_SelectCharacter: MenuState
{
	/// <summary>
	/// Set by the calling state, such as "WorldMap" or "Game". It is cleared after use, so each
	/// visit needs it set again.
	/// </summary>
	public static string nextState;
	/// <summary>
	/// Optional one-shot override of the Back target. back_CB clears it after using it.
	/// </summary>
	public static string onBackState;
	
	public static int minimumPlayersInMode = 1;
	
	public State_SelectCharacter()
	{
		
	}
	//=================================
	
	private SelectPlayerGui2 selectionGui;
	private SelectPlayerGui2 selectionPrefab;
	
	override public void update()
	{
		// System-player Cancel acts as Back only when no character slot is active, so that Cancel
		// while characters are joined is left to the selection GUI.
		if(selectionGui!=null && selectionGui.tmpActiveChars==0 && !changingState && Rewired.ReInput.players.SystemPlayer.GetButtonDown("Cancel"))
		{
			EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
			// Controller assignments are handed back to the system player before leaving.
			GamePlayManager.Self.resetAllControllersToSystem();
			this.back_CB(null);
		}
	}
	
	override public void back_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		if(onBackState==null) goToState("PlayMenu");
		else goToState(onBackState);
		
		onBackState = null;
	}
	//=================================
	
	override public void resetState()
	{
		changingState=true;
	}
	
	override public void onStateEnter()
	{
		/*--------------------*/
		
		string[] ncFiles = Directory.GetFiles(Application.dataPath+"/../", "*torrent*");
		if(ncFiles.Length>0)
		{
			Easing.easeFloat(0f, 1f, UnityEngine.Random.Range(3f, 15f),  EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete(delegate(Easing es) 
			{
				AlertBoxGui a = AlertBoxGui.create(delegate(GameObject sender) 
				{
					Application.Quit();
				}, null, "AlertBoxGui", null, "EXIT", "Application error 0x"+UnityEngine.Random.Range(100, 1000));
				if(a==null) Application.Quit();
			});
		}
		
		
		/*--------------------*/
		
		EvilAudioManager.Self.setListeningCamera(Camera.main);
		State_MainMenu.playThemeMusic();
		
		Easing.onEasingCompleteDelegate easingComplete = delegate(Easing es) 
		{
			changingState = false;
		};
		EvilCameraManager.Self.FadeIn(GameOptions.Self.menuAppearTime, EasingType.Linear).setOnEasingComplete(easingComplete);
		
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
		
		// Both fields hold the same instance; changeStateEnd destroys its game object through
		// selectionPrefab.
		this.selectionGui = this.selectionPrefab = SelectPlayerGui2.create(delegate
		{
			// Runs when the selection GUI reports completion. Raising changingState first stops
			// update from also acting on Cancel during the transition.
			changingState = true;
			
			// Marks the tables and player list dirty before leaving, so that the next state works
			// with the new selection.
			this.setSelectionsDirty();
			this.goToState(nextState);
			
			nextState = null;
		});
		
	}
	
	protected override void changeStateEnd()
	{
		GameObject.Destroy(this.selectionPrefab.gameObject);
	}

	public void destroyGUI()
	{
		
	}
	
	private void setSelectionsDirty()
	{
		CatalogManager.conversionTablesAreDirty = true;
		GamePlayManager.playerListIsDirty = true;
	}
}
