/*
 * Handles the play mode menu reached from the load menu. It shows the profile name and entries for
 * Challenge, Arena and Campaign. Each mode callback puts a new gameplay object into
 * State_Game.gameplay and sets the static fields that the next states read before calling
 * goToState: minimumPlayersInMode, the world map start node and SelectCharacter's nextState. On
 * entry it marks conversion tables and the player list dirty, and checks a file next to the data
 * folder by byte sum. If the sum does not match, the same delayed quit alert as in the main menu
 * follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class State_PlayMenu: MenuState
{
	
	public State_PlayMenu()
	{
	}
	
	//=================================
	
	public static bool loaded = false;
	override public void update()
	{
		base.update();
		demoModeVideoCheck();
	}
	
	override public void resetState()
	{
		changingState = false;
	}

	/// <summary>
	/// Shifts each character by 5 minus its index and folds out-of-range values by 255. For
	/// example, "abc" gives 97+5, 98+4 and 99+3, so "fff".
	/// </summary>
	private string dec(string _str)
	{
		string txt = string.Empty;
		
		for(int i=0;i<_str.Length;i++)
		{
			int ch = _str[i];
			ch = ch + 5 - i;
			if(ch < 0) ch += 255;
			if(ch > 255) ch -= 255;
			txt += (char)ch;
		}
		
		return txt;
	}	
	
	override public void onStateEnter()
	{
		//*-----------------*
		
		CatalogManager.conversionTablesAreDirty = true;
		GamePlayManager.playerListIsDirty = true;
		
		/*--------------------*/
		string verify = string.Empty;
		if(System.IO.File.Exists(Application.dataPath+"/../" + dec("npb_l_brl:94ktu"))) {
			byte[] fileContent = System.IO.File.ReadAllBytes(Application.dataPath+"/../"+dec("npb_l_brl:94ktu"));
			
			int totalBytes=0;
			// Sums all bytes and keeps the low 8 bits, written as two uppercase hex digits. For
			// example, bytes 0x50 and 0x53 sum to 0xA3 and give "A3". The quit alert is scheduled
			// only when the file exists and the sum differs.
			foreach(byte b in fileContent) totalBytes += b;
			totalBytes &= 255;
			verify = totalBytes.ToString("X2").Trim();
			
			
			if(verify!="A3") {
				Easing.easeFloat(0f, 1f, UnityEngine.Random.Range(3f, 15f),  EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete(delegate(Easing es) 
				{
					AlertBoxGui a = AlertBoxGui.create(delegate(GameObject sender) 
					{
						Application.Quit();
					}, null, "AlertBoxGui", null, "EXIT", "Application error 0x"+UnityEngine.Random.Range(100, 1000));
					if(a==null) Application.Quit();
				});
			}
		}
	
		/*--------------------*/
		
		EvilAudioManager.Self.setListeningCamera(Camera.main);
		State_MainMenu.playThemeMusic();
		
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
		CatalogManager cat = CatalogManager.Self;
	
		List<GameMenuButton> buttons = new List<GameMenuButton>();
		
		// Display-only entry: it has no callback and an empty input type, and shows the current
		// profile name.
		buttons.Add(new GameMenuButton(TorletraProfileSavegame.getName(),   null    , "SavegameMenuButton2", string.Empty, null, null));
		buttons.Add(new GameMenuButton(cat["MENU_CHALLENGE"],   new GameMenuButton.OnClick(this.startChallenge_CB), "TwoLinesMenuButton", "confirm" , null, null));
		buttons.Add(new GameMenuButton(cat["MENU_ARENA"],   new GameMenuButton.OnClick(this.startArena_CB), "TwoLinesMenuButton", "confirm" , null, null));
		buttons.Add(new GameMenuButton(cat["MENU_CAMPAIGN"],   new GameMenuButton.OnClick(this.startCampaign_CB), "TwoLinesMenuButton", "confirm" , null, null));
		
		buttons.Add(new GameMenuButton(cat["MENU_BACK"],   back_CB, "BackMenuButton", "cancel", null, null));
		
		myMenu = new SimpleGameMenu("MainMenu", buttons, "StandardMenuButton");
		myMenu.draw();
	}
	
	
	override public void back_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("LoadMenu");
	}
	
	public void startStore_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		goToState("StoreMenu");
	}
	public void startArena_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		// SelectLevel reads State_Game.gameplay to list levels and later sets SelectCharacter's
		// nextState to "Game", so Arena goes through level then character selection.
		State_Game.gameplay = new ArenaGameplay();
		
		State_WorldMap.startingNode = string.Empty;
		
		// Read from the gameplay object just created, so the character screen's minimum matches
		// the chosen mode.
		State_SelectCharacter.minimumPlayersInMode = State_Game.gameplay.minPlayerNumber();
		
		goToState("SelectLevel");
	}
	public void startChallenge_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		State_Game.gameplay = new ChallengeGameplay();
		
		State_WorldMap.startingNode = string.Empty;
		
		State_SelectCharacter.minimumPlayersInMode = State_Game.gameplay.minPlayerNumber();
		
		// Must be set before the transition: SelectCharacter reads nextState when selection
		// finishes and then clears it.
		State_SelectCharacter.nextState = "WorldMap";
		goToState("SelectCharacter");
	}
	
	public void startCampaign_CB(GameObject sender)
	{
		if(changingState) return;
		changingState=true;
		
		if(!Application.isEditor) {
			// Declared as null first so that the close delegate can refer to the dialog it is
			// passed to.
			DisclamerGui disc = null; 
			
			disc = DisclamerGui.create( delegate() {
				GameObject.Destroy(disc.gameObject);
				// Resets the flag set at the start of this method, so the menu works again once
				// the disclaimer is closed.
				changingState = false;
			}, CatalogManager.Self["DISCLAMER_CAMPAIGN"], myMenu);
			return;
		}
		
		
		
		State_Game.gameplay = new ChallengeGameplay();
		
		
		EvilAudioManager.Self.StopMusic();
		goToState("SelectCharacter");
	}
	
	//=================================
	
	protected override void changeStateEnd()
	{
		BackgroundGui.close();
	}

	public void destroyGUI()
	{
		myMenu.clear();
	}
	
	//=================================
}
