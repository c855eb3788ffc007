/*
 * Runs challenge mode on top of BelsalorGameplay. It keeps a shared pool of lives, queues dead
 * players and respawns them after a delay while lives remain, and ends the level when every player
 * is dead with no lives left. onInitGame builds the GUI, spawns players, starts music and
 * registers console commands before it sets gameStarted; update does nothing until that flag is
 * set. challengeComplete either moves on to a given level, the next level or the world map on
 * success, or, on failure, pauses after one second and shows a completion menu. The second
 * constructor loads a level from a binary file in streaming assets.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using Rewired;

public class ChallengeGameplay : BelsalorGameplay
{
	/// <summary>
	/// A livesPerPlayer of -1 marks endless lives: _lives is set to 99, and endlessLives keeps
	/// update from ending the game.
	/// </summary>
	public ChallengeGameplay()
	{
		_self = this;
		if ( GameDifficulty.currentDifficulty.livesPerPlayer == -1 )
		{
			endlessLives = true;			
			_lives = 99;
		}
		else
		{
			_lives = startingChallengeLives;			
		}
	}
	
	/// <summary>
	/// Only the level is deserialized here, through a custom binder; lives are not set up by this
	/// constructor.
	/// </summary>
	public ChallengeGameplay(string savefile)
	{
		_self = this;
		Stream stream = File.Open (Application.streamingAssetsPath + "/" + savefile, FileMode.Open, FileAccess.Read);
		BinaryFormatter bf = new BinaryFormatter();
		bf.Binder = new VersionDeserializationBinder();
		activeLevel = (LevelData)bf.Deserialize (stream);
		stream.Close();
	}

	private bool successfullyCompleted = false;
	
	private GameGui gui;
	
	public static new ChallengeGameplay Self
	{
		get{ return _self as ChallengeGameplay; }
	}

	/// <summary>
	/// Example: with defaultChallengeLives 3, two players and livesPerPlayer 2, this gives 3 + 2 *
	/// 2 = 7.
	/// </summary>
	public int startingChallengeLives
	{
		get{ return GameOptions.Self.defaultChallengeLives + getPlayersNumber() * GameDifficulty.currentDifficulty.livesPerPlayer;}
	}
	
	public int challengeEarnedBiscuits = 0;
	
	public override int minPlayerNumber ()
	{
		return 1;
	}
	
	/// <summary>
	/// Lists the challenge level groups and skips any group whose first level is editor-only when
	/// the game is not running in the editor.
	/// </summary>
	public override string[] getLevelList ()
	{
		List<string> ret = new List<string>();
		foreach ( string levelGroup in TORLETRALevels.levelGroupsByType["Challenge"] )
		{
			if ( TORLETRALevels.levelGroups[levelGroup][0].editorOnly && !Application.isEditor )
				continue;
				
			ret.Add(levelGroup);
		}
		
		return ret.ToArray();
	}

	public override void update ()
	{
		base.update ();
		if ( gameStarted == false )
			return;
	
		
		
		// The leader is the first playing, living player in the dictionary's enumeration order. If
		// no such player exists, leadingPlayer stays null and lastLeaderPosition keeps its
		// previous value.
		leadingPlayer = null;
		foreach ( KeyValuePair<int, GamePlayManager.PlayerEntity> pair in GamePlayManager.Self.activeGamePlayers )
		{
			if ( !pair.Value.playerRewiredInput.isPlaying )
				continue;
		
			if ( leadingPlayer==null && !pair.Value.playerController.isDead() )
			{
				leadingPlayer = pair.Key;
				lastLeaderPosition = pair.Value.playerController.transform.position;
			}
		}

		// The game is over only when the dead list holds as many entries as there are players and
		// no lives remain, and never when lives are endless.
		if ( deadPlayers.Count == Self.getPlayersNumber() && lives <= 0 && !endlessLives )
		{
			challengeComplete(false);
			deadPlayers.Clear();
			lives = 0;
			return;
		}
				
		// Each pass respawns at most one player and then restarts the scan, because RemoveAt
		// shifts the later indices. The loop ends when a pass respawns no one or lives reach 0,
		// and each respawn costs one life.
		bool done = false;
		while ( !done )
		{
			done = true;
			for ( int i=0; i<deadPlayers.Count; i++ )
			{
				DeadPlayer p = deadPlayers[i];
				if ( lives <= 0 )
					break;
					
				// A queued player is retried every frame until respawnTimeDelay has passed since
				// its death and respawn reports success.
				if ( EvilTimer.time(0) > p.deathTime + respawnTimeDelay && p.playerController.respawn(true) )
				{
					deadPlayers.RemoveAt(i);
					lives--;
					done = false;
					break;
				}
			} 
		}
	}
		
	/// <summary>
	/// A death only queues the player with the current timer value; the respawn and the life it
	/// costs are handled in update.
	/// </summary>
	public override void playerDead (PlayerController player, CharacterController trueDealer)
	{
		deadPlayers.Add( new DeadPlayer() { playerController = player, deathTime = EvilTimer.time(0) } );
	}

	public override void onPreInitGame ()
	{
		base.onPreInitGame ();
	}
	
	public override void onInitGame ()
	{
		// Level number 0 is registered as the start of a challenge campaign.
		if ( activeLevel.levelNumber == 0 )
			SCMAchievementsManager._Self.registerChallengeCampaign();
	
		gui = GameGui.create(0, delegate() { });
		instantiatePlayerPrefabs();
		EvilAudioManager.Self.PlayMusic("ChallengeMusic", true);
		Easing.easeNextFrame("GameCamera", delegate(Easing es){ 
				CameraController.Self.SetImmediatePosToTarget();
			}, RenderTimerType.UnityUpdate );
		
		GameGui.Self.startGame();
		gameStarted = true;
		
		// These are debug console commands. addLives reads the count from the second token, and
		// int.Parse throws if that token is not a number.
		Console.registerCommand("winchallenge", delegate(string command, string param, string[] parArray) 
			{ 
				Self.challengeComplete(true); 
			}, "Win this challenge level"
		);

		Console.registerCommand("addLives", delegate(string command, string param, string[] parArray) 
			{ 
				if ( parArray.Length < 2 )
				{
					Console.log("[ff0000]Specify a number[-]");
					return;
				}
				if ( GamePlayManager.Self.getGameplay() is ArenaGameplay )
				{
					Console.log("[ff0000]Invalid command in Arena mode[-]");
					return;
				}
				
				int incr = int.Parse(parArray[1]);
				lives += incr;
				Console.log("[00ff00]"+incr+" lives added[-]");
			}, "Adds Lives"
		);
		
		// Applies the same endless-lives setup as the default constructor, this time at game init.
		if ( GameDifficulty.currentDifficulty.livesPerPlayer == -1 )
		{
			endlessLives = true;			
			_lives = 99;
		}
		
		base.onInitGame ();
	}
	
	public void challengeComplete(bool status, string nextLevel="", string nextSpawnCode="", int depth=0)
	{
		// The gameStarted check makes this run once per level, because gameStarted is cleared just
		// below.
		if ( !gameStarted )
			return;
	
		successfullyCompleted = status;
		GameGui.Self.destroy();
		
		gameStarted = false;
		
		float dur = 1f;

		if ( successfullyCompleted )
		{
			// The level group is unlocked on its last level; for example, levelNumber 4 in a group
			// of 5 levels.
			if ( activeLevel.levelNumber + 1 == activeLevel.levelConfiguration.levelsCount )
				TorletraProfileSavegame.unlockLevel(activeLevel.levelConfiguration.levelGroup);
			SCMAchievementsManager._Self.registerChallengeCampaignCompleted(activeLevel.levelNumber + 1 == activeLevel.levelConfiguration.levelsCount);
				
			// On success, the destination is chosen in this order: an explicit nextLevel, then the
			// next level in the group, then the world map.
			if ( !StringExt.IsNullOrEmpty(nextLevel) )
				gotoLevel(nextLevel, nextSpawnCode, depth);
			else if ( activeLevel.levelNumber + 1 < activeLevel.levelConfiguration.levelsCount )
				gotoDepth(activeLevel.levelNumber + 1);
			else
				gotoWorldMap();
		}
		else
		{
			// On failure, a 1-second linear ease runs first. Then the game pauses and a
			// ChallengeCompleteGui opens with three callbacks. Each callback plays a confirm
			// sound, changes state, and destroys the menu after menuAppearTime.
			Easing.easeFloat( 0, 1f, dur, EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete( delegate(Easing es) 
			{
				GamePlayManager.gamePaused = true;
				ChallengeCompleteGui ccg = null;
				ccg = ChallengeCompleteGui.create( 
					delegate () 
					{ 
							EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
						{
							gotoWorldMap();
							Easing.easeFloat( 0, 1f, GameOptions.Self.menuAppearTime, EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete( delegate(Easing _es) 
							{
								ccg.destroy();
							});	
						}
					}, 
					delegate () 
					{
						EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
					
						SCMAchievementsManager._Self.registerChallengeCampaignCompleted(successfullyCompleted);
					
						if ( !StringExt.IsNullOrEmpty(nextLevel) )
							gotoLevel(nextLevel, nextSpawnCode, depth);
						else if ( activeLevel.levelNumber + 1 < activeLevel.levelConfiguration.levelsCount )
							gotoDepth(activeLevel.levelNumber + 1);
						else
							gotoWorldMap();
							
							Easing.easeFloat( 0, 1f, GameOptions.Self.menuAppearTime, EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete( delegate(Easing _es) 
							{
								ccg.destroy();
							});	
					},
				
					delegate () 
					{ 
						EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
						// This option restarts the group from level 0, clears the player list, and
						// ends the game into the "Game" state.
						activeLevel.levelNumber = 0;
						activeLevel.players = null;
						nextState = "Game";
						onEndGame();
						{
							Easing.easeFloat( 0, 1f, GameOptions.Self.menuAppearTime, EasingType.Linear, RenderTimerType.UnityUpdate ).setOnEasingComplete( delegate(Easing _es) 
							{
								ccg.destroy();
							});	
						}
					},
					activeLevel.levelNumber + 1,
					activeLevel.levelConfiguration.levelsCount,
					status );
				
				// After a failure, lives reset to the starting amount unless lives are endless.
				if ( GameDifficulty.currentDifficulty.livesPerPlayer != -1 )
					_lives = startingChallengeLives;
			});
		}
	}
	
	public override void onEndGame ()
	{
		// Adds this level's biscuits to the running challenge total before the base teardown.
		challengeEarnedBiscuits += GamePlayManager.Self.levelEarnedBiscuits;
		base.onEndGame ();
	}
	
	public override string getMapPosition ()
	{
		return TorletraProfileSavegame.getChallengePosition();
	}

	public override GameUnitEditorSavedata getPlayerFromSavegame (string character)
	{
		GameUnitEditorSavedata ret = TorletraProfileSavegame.getCampaignPlayersSavedata(character);
		return ret;
	}

	public override void setMapPosition (string position)
	{
		TorletraProfileSavegame.setChallengePosition(position);
	}

	public override void saveGameStatus ()
	{
		// Saves the shared inventory, then the game unit of each playing player, to the profile.
		TorletraProfileSavegame.saveSharedGameUnit(sharedInventory);
		foreach ( GamePlayManager.PlayerEntity pe in GamePlayManager.Self.playingPlayers )
		{
			TorletraProfileSavegame.saveCampaignPlayer(pe.playerController.connector.gameUnit);
		}
	}
}
