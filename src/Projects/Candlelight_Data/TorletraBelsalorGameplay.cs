/*
 * Runs one level session from setup to exit. onPreInitGame resolves the level configuration from
 * the level id and depth, seeds Random, fills the static per-slot affix pools for the level's
 * tier, starts the meteor systems and spawns the camera; onInitGame then builds the minimap and
 * caches the GUIs. instantiatePlayerPrefabs spawns each playing player either fresh or from saved
 * data, preferring activeLevel.players when that array is set. gotoDepth, gotoLevel and
 * gotoWorldMap set nextState and call onEndGame, which tears the session down, snapshots every
 * playing player into activeLevel.players and switches state. The static _self, _isPlayingLevel
 * and affix pools live from pre-init until clearGame resets them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class BelsalorGameplay : Gameplay
{
	protected class DeadPlayer
	{
		public PlayerController playerController;
		public float deathTime;
	}
	protected const float respawnTimeDelay = 0.5f;
	/// <summary>
	/// -1 means no override; any other value is returned as is by getCurrentFullDifficultyLevel,
	/// skipping the 0..6 clamp.
	/// </summary>
	public static int _difficultyDebugOverride = -1;
	/// <summary>
	/// Set in onPreInitGame and nulled by clearGame and by the quit path of the pause menu, so Self
	/// is null outside a running level.
	/// </summary>
	protected static BelsalorGameplay _self;
	/// <summary>
	/// State entered when the player quits from the in-game pause menu.
	/// </summary>
	protected string onQuitState   = "WorldMap";
	/// <summary>
	/// Consumed once by onPreInitGame, which copies it into levelConfiguration.levelId and then
	/// sets it back to null.
	/// </summary>
	public string level; 
	private static bool _isPlayingLevel;
	protected List<DeadPlayer> deadPlayers = new List<DeadPlayer>();
	public LevelData activeLevel = new LevelData();
	public Vector3 lastLeaderPosition;
	/// <summary>
	/// Key into GamePlayManager.Self.activeGamePlayers; while null, both leader getters return
	/// null.
	/// </summary>
	protected int? leadingPlayer = null;
	/// <summary>
	/// Static holder unit built by setupSharedInventory; equipped items are hidden and parented
	/// under it.
	/// </summary>
	public static GameUnit sharedInventory;
	/// <summary>
	/// Timer-0 time at session start, and after each addPartialPlayTime, from which elapsed play
	/// time is added in minutes.
	/// </summary>
	private float startTime;
	
	//AFFIXSTUFF
	public static Dictionary<string, EvilWRandom<AffixModifier>> currentPrefixesList = new Dictionary<string, EvilWRandom<AffixModifier>>(){{"pants",new EvilWRandom<AffixModifier>()},{"hat",new EvilWRandom<AffixModifier>()},{"chest",new EvilWRandom<AffixModifier>()},{"trinket",new EvilWRandom<AffixModifier>()},{"item",new EvilWRandom<AffixModifier>()},{"offhand",new EvilWRandom<AffixModifier>()}};
	public static Dictionary<string, EvilWRandom<AffixModifier>> currentSuffixesList = new Dictionary<string, EvilWRandom<AffixModifier>>(){{"pants",new EvilWRandom<AffixModifier>()},{"hat",new EvilWRandom<AffixModifier>()},{"chest",new EvilWRandom<AffixModifier>()},{"trinket",new EvilWRandom<AffixModifier>()},{"item",new EvilWRandom<AffixModifier>()},{"offhand",new EvilWRandom<AffixModifier>()}};
	/// <summary>
	/// Traits have two extra pools, itemSAME and itemOPPOSITE, filled from item traits by their
	/// allowedActionHitTags value.
	/// </summary>
	public static Dictionary<string, EvilWRandom<AffixModifier>> currentTraitsList = new Dictionary<string, EvilWRandom<AffixModifier>>(){{"pants",new EvilWRandom<AffixModifier>()},{"hat",new EvilWRandom<AffixModifier>()},{"chest",new EvilWRandom<AffixModifier>()},{"trinket",new EvilWRandom<AffixModifier>()},{"itemSAME",new EvilWRandom<AffixModifier>()},{"itemOPPOSITE",new EvilWRandom<AffixModifier>()},{"item",new EvilWRandom<AffixModifier>()},{"offhand",new EvilWRandom<AffixModifier>()}};
	//AFFIXSTUFF End
	
	public BelsalorGameplay()
	{
		TORLETRALevels.initLevels();
	}
	
	/// <summary>
	/// Player count adds 1, or 2 for three or more players. Example: 3 players (2) +
	/// difficultyIndex 3 + difficultyShift 2 = 7, clamped to 6; 1 player + index 0 + shift -2 = -1,
	/// clamped to 0.
	/// </summary>
	public static int getCurrentFullDifficultyLevel()
	{
		if(_difficultyDebugOverride != -1)
			return _difficultyDebugOverride;
		
		if(TorletraProfileSavegame.isSavegameLoaded())
		{
			if(Self != null && Self.activeLevel != null)
				return Mathf.Clamp((Self.getPlayersNumber() > 2 ? 2 : 1) + GameDifficulty.currentDifficulty.difficultyIndex + Self.activeLevel.levelConfiguration.difficultyShift, 0, 6);
			else
			{
				Debug.LogError("No Level Loaded. Difficulty set to zero");
				return 0;
			}
		}
		else
		{
			Debug.LogError("No Profile Loaded. Difficulty set to zero");
			return 0;
		}
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException if the id is already registered; lastFireTime is set
	/// to the current timer-0 time so the system's fire timing starts from now.
	/// </summary>
	public void addMeteorSystem(string id, MeteorRainSystem system)
	{
		meteorSystems.Add(id, system);
		system.lastFireTime = EvilTimer.time(0);
	}
	
	public void removeMeteorSystem(string id)
	{
		meteorSystems.Remove(id);
	}
	
	/// <summary>
	/// Ticked every frame in update and emptied in clearGame.
	/// </summary>
	Dictionary<string, MeteorRainSystem> meteorSystems = new Dictionary<string, MeteorRainSystem>();
	
	public static BelsalorGameplay Self { get { return _self; } }
	
	public override string getScene()
	{
		if (activeLevel == null)
			return string.Empty;
		return activeLevel.levelConfiguration.scene;
	}
	
	public int getPlayersNumber()
	{
		return GamePlayManager.Self.playingPlayers.Count;
	}
	
	public static bool isPlayingLevel
	{
		get { return _isPlayingLevel; }
	}
	
	
	
	/// <summary>
	/// The minimap is created only once. Its area starts at the extents' left/top corner, with
	/// width right-left and height bottom-top, e.g. left 0, right 64 gives width 64.
	/// </summary>
	public override void onInitGame()
	{
		if(Minimap.Self == null)
		{
			Minimap.create();
			RectOffset mapDimensions = TileMap3dManager.Self.extents;
			Minimap.Self.addArea(new Tile3dBehaviour.Coord(mapDimensions.left, mapDimensions.top), mapDimensions.right - mapDimensions.left, mapDimensions.bottom - mapDimensions.top, string.Empty);
		}
		AmbientSettingsManager.Self.setParametersByTemplate(activeLevel.levelConfiguration.ambientSettings);
		
		GameInterface.precacheAllInterfaces();
		FlyingNumbersGui.cacheFlyingGuis();
		BaloonGui.cacheBalloonGuis();	
		TalkBalloonBehaviour.cacheTalkBaloonGuis();
		LifeBarGui.cacheLifeBarGuis();

		// Marked as playing only after every GUI cache is ready; the forced collection runs once
		// at level start.
		_isPlayingLevel = true;
		GC.Collect();
	}
	
	public bool isSingleplayer {
		get { return getPlayersNumber() == 1; }
	}
	
	public int? getLeaderPlayer()
	{
		return leadingPlayer;
	}
	
	/// <summary>
	/// Returns null when there is no leader or the leader's key is no longer in activeGamePlayers,
	/// so callers must check the result.
	/// </summary>
	public PlayerController getLeaderPlayerPC()
	{
		if(!leadingPlayer.HasValue)
			return null;
		
		if(!GamePlayManager.Self.activeGamePlayers.ContainsKey(leadingPlayer.Value))
			return null;
		
		return GamePlayManager.Self.activeGamePlayers[leadingPlayer.Value].playerController;
	}
	
	public GameUnit getLeaderPlayerGU()
	{
		if(!leadingPlayer.HasValue)
			return null;
		
		if(!GamePlayManager.Self.activeGamePlayers.ContainsKey(leadingPlayer.Value))
			return null;
		
		return GamePlayManager.Self.activeGamePlayers[leadingPlayer.Value].playerController.connector.gameUnit;
	}
	
	/// <summary>
	/// Hook for subclasses; the base returns null, which makes instantiatePlayerPrefabs build every
	/// player fresh.
	/// </summary>
	public virtual GameUnitEditorSavedata getPlayerFromSavegame(string character)
	{
		return null;
	}
	
	/// <summary>
	/// With no player snapshot, each playing entry is built from its selected character or its
	/// saved data. With a snapshot, each non-null slot is rebuilt from it and spawned with
	/// firstSpawnOnSecondLevel.
	/// </summary>
	public override void instantiatePlayerPrefabs(bool arenaMode = false)
	{
		setupSharedInventory(TorletraProfileSavegame.getSharedInventorySavedata());

		if(activeLevel.players == null)
		{
			foreach(KeyValuePair<int, GamePlayManager.PlayerEntity> entry in GamePlayManager.Self.activeGamePlayers)
			{
				if(entry.Value.playerRewiredInput.isPlaying == false)
					continue;

				PlayerController ply;

				GameUnitEditorSavedata characterSavedata = getPlayerFromSavegame(entry.Value.selectedCharacter);
				// Arena mode ignores any saved character and always builds a fresh one.
				if(characterSavedata == null || arenaMode )
				{
					ply = PlayerController.create(entry.Value.selectedCharacter, entry.Value);
					entry.Value.playerController = ply;
					ply.playerNumber = entry.Key;
					ply.playerName = entry.Value.selectedCharacter.ToUpper().Trim();
					CameraController.Self.AddTrackingTargetPlayer(ply);
				    GameGui.Self.enablePlayer(entry.Key, ply, ply.transform);
				}
				else
				{
					ply = createPlayerFromSavedata(characterSavedata, entry.Key);
				}

				ply.firstSpawnOnFirstLevel();
			}
		}
		else
		{
			// Index i is used both as the snapshot slot and as the activeGamePlayers key, so every
			// non-null slot must match a present player key.
			for (int i = 0; i < activeLevel.players.Length; i++) 
			{
				if(activeLevel.players[i] == null)
					continue;

				GamePlayManager.Self.activeGamePlayers[i].selectedCharacter = activeLevel.players[i].id;
				var ply = createPlayerFromSavedata(activeLevel.players[i], i);
				ply.firstSpawnOnSecondLevel();
			}
		}

		// The value is read from parArray[1], so at least two elements are needed; int.Parse
		// throws FormatException on non-numeric input.
		Console.registerCommand("addSalami", (command, param, parArray) => 
                                        {
			if(parArray.Length < 2)
			{
				Console.log(@"[ff0000]Missing parameter: value[-]");
				return;
			}
			
			int value = int.Parse(parArray[1]);
			
			PlayerController.globalSalami += value; 
			Console.log(@"[00ff00]Adding Salami[-]");
		}, "add Salami [value]");

		Console.registerCommand("setSalami", (command, param, parArray) => 
                                        {
			if(parArray.Length < 2)
			{
				Console.log(@"[ff0000]Missing parameter: value[-]");
				return;
			}
			
			int value = int.Parse(parArray[1]);
			
			PlayerController.globalSalami = value;
			Console.log(@"[00ff00]Setting Salami[-]");
		}, "set Salami to [value]");
		
	}
	
	/// <summary>
	/// The saved inventory is filled only once the controller raises onStartEnd. The handler
	/// variable is declared first so the lambda can unsubscribe itself, which keeps it to a single
	/// run.
	/// </summary>
	private PlayerController createPlayerFromSavedata(GameUnitEditorSavedata savedata, int playerNumber)
	{
		var gu = savedata.instantiate(true, new string[]{"Cumulative"});
		var ply = gu.gameObject.AddComponent<PlayerController>();

		CharacterController.OnCharacterInitEvent fillInventoryOnStart = null;
		fillInventoryOnStart = (CharacterController characterController) =>
		{
			fillIntentory(gu, savedata.inventory);
			ply.onStartEnd -= fillInventoryOnStart;
		};

		ply.onStartEnd += fillInventoryOnStart;
		
		var plent = GamePlayManager.Self.activeGamePlayers[playerNumber];
		plent.playerController = ply;
		ply.playerEntity = plent;
		ply.playerNumber = playerNumber;
		ply.playerName = plent.selectedCharacter.ToUpper().Trim();
		CameraController.Self.AddTrackingTargetPlayer(ply);
		
		GameGui.Self.enablePlayer(playerNumber, ply, ply.transform);

		return ply;
	}
	
	/// <summary>
	/// Null savedata gives an empty shared unit at the origin; otherwise the saved unit is
	/// instantiated and its slots are refilled from the saved inventory.
	/// </summary>
	private void setupSharedInventory(GameUnitEditorSavedata sharedSavedata)
	{
		if(sharedSavedata == null)
		{
			sharedInventory = SceneManager.Self.AddGameUnit("sharedInventory", Vector3.zero, Quaternion.identity);
		}
		else
		{
			sharedInventory = sharedSavedata.instantiate(true, new string[]{"Cumulative"});
			fillIntentory(sharedInventory, sharedSavedata.inventory);
		}
		
		// Equipping hides the item and parents it under the shared unit; unequipping reverses this
		// only while the item's connector and GameObject still exist.
		sharedInventory.rpgUnit.onEquipItem += delegate(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit, InventorySlotContainer.EquipConfirmDelegate confirmDelegate, InventorySlotContainer.EquipAnimationEndDelegate animEndDelegate, InventorySlotContainer.OtherSlotEquipAnimationEndDelegate otherSlotEquipAnimEndDelegate) {
			equippedUnit.gameObject.SetActive(false);
			SceneManager.Self.ParentTo(equippedUnit.connector, sharedInventory.gameObject);
		};
		
		sharedInventory.rpgUnit.onUnequipItem += delegate(InventorySlotContainer cnt, int slotNumber, GameUnit equippedUnit, InventorySlotContainer.UnequipConfirmDelegate confirmDelegate, InventorySlotContainer.UnequipAnimationEndDelegate animEndDelegate, InventorySlotContainer.OtherSlotUnequipAnimationEndDelegate otherSlotUnequipAnimEndDelegate) {
			if(equippedUnit.connector != null && equippedUnit.gameObject != null)
			{
				equippedUnit.gameObject.SetActive(true);
				SceneManager.Self.unparentObject(equippedUnit.connector);
			}
		};
	}
	
	/// <summary>
	/// Every existing slot is emptied and its unit removed from the scene before filling, so the
	/// savedata replaces the current contents instead of merging with them.
	/// </summary>
	private void fillIntentory(GameUnit character, InventorySavedata inventory)
	{
		foreach(string cnt in character.rpgUnit.inventory.containers.Keys)
		{
			for(int i = 0; i < character.rpgUnit.inventory.containers[cnt].slots.Length; i++)
			{
				GameUnit unit = character.rpgUnit.inventory.containers[cnt].removeFromSlot(i);
				if(unit != null)
					SceneManager.Self.RemoveGameUnit(unit);
			}
		}

		inventory.fill(character.rpgUnit.inventory, null, false);
	}
	
	public override void onPreInitGame()
	{
		_self = this;
		
		startTime = EvilTimer.timers[0].time;
		
		// The public level field, when set, decides which level group the session loads.
		if(level != null)
		{
			activeLevel.levelConfiguration.levelId = level;
			level = null;
		}

		// The configuration is replaced by entry levelNumber of the group, so levelId and
		// levelsCount are written back afterwards. Example: a group of 5 and levelNumber 2 loads
		// the third config with levelsCount 5.
		if(activeLevel.levelConfiguration.levelId != null)
		{
			string levelId = activeLevel.levelConfiguration.levelId;
			int levelCount = TORLETRALevels.levelGroups[activeLevel.levelConfiguration.levelId].Count;
			
			activeLevel.levelConfiguration = TORLETRALevels.levelGroups[activeLevel.levelConfiguration.levelId][activeLevel.levelNumber];
		
			activeLevel.levelConfiguration.levelsCount = levelCount;
			activeLevel.levelConfiguration.levelId = levelId;
		}
		
		// Seeded from the system tick count, so each session draws a different random sequence;
		// the state is logged.
		UnityEngine.Random.InitState(System.Environment.TickCount);
		Debug.Log("Seed: " + UnityEngine.Random.state);

		int levelTier = activeLevel.levelConfiguration.levelTier;


		// Modifiers not present at this tier are skipped, and a rarity of 0 or less keeps a
		// modifier out of every pool. Rarity is used as the pick weight. An item trait tagged SAME
		// or OPPOSITE goes into that extra pool and also into the general item pool.
		foreach(KeyValuePair<string, AffixModifier> entry in GameUnitCategorizer.allAffixModifiers)
			{
				AffixModifier mod = entry.Value;
				if (!mod.existsAtTier(levelTier))
					continue;//if
				else
					switch(mod.type)//add to prefix,suffix or trait lists
					{
					case AffixModifier.AffixTypes.Prefix:
						for (int i = 0; i < mod.allowedSlots.Length; i++)
						{
							if (mod.rarity>0)//disable unspawnable prefixes for usage
							currentPrefixesList[mod.allowedSlots[i]].addElement(mod, mod.rarity);
						}//for
						break;//case prefix
				case AffixModifier.AffixTypes.Suffix:
					for (int i = 0; i < mod.allowedSlots.Length; i++)
					{
						if (mod.rarity>0)
							currentSuffixesList[mod.allowedSlots[i]].addElement(mod, mod.rarity);
					}
					break;
				case AffixModifier.AffixTypes.Trait:
					for (int i = 0; i < mod.allowedSlots.Length; i++)
					{
						if (mod.rarity>0)
						{
							if (mod.allowedSlots[i]=="item")
							{
								switch (mod.allowedActionHitTags)
								{
									case "SAME":currentTraitsList[mod.allowedSlots[i]+"SAME"].addElement(mod, mod.rarity); break;
									case "OPPOSITE":currentTraitsList[mod.allowedSlots[i]+"OPPOSITE"].addElement(mod, mod.rarity); break;
								}
								currentTraitsList[mod.allowedSlots[i]].addElement(mod, mod.rarity);
							}
							else
								currentTraitsList[mod.allowedSlots[i]].addElement(mod, mod.rarity);
						}
					}
					break;
					}//switch
			}//foreach
		
		// Starting meteor systems are registered through addMeteorSystem, so each starts its
		// timing now.
		foreach(KeyValuePair<string, MeteorRainSystem> system in activeLevel.levelConfiguration.startingMeteorSystems)
		{
			addMeteorSystem(system.Key, system.Value);
		}	
		
		BlackCurtainManager.Self.reset();
		
		//SPAWNS CAMERA
		SceneManager.Self.AddGamePrefab(ResourceManager.loadGameObject("StaticObjects/GameCamera"), Vector3.zero, Quaternion.identity);
	}

	/// <summary>
	/// Reloads the current level group at another depth by setting levelNumber before the Game
	/// state restarts.
	/// </summary>
	public void gotoDepth(int levelDepth)
	{
		nextState = "Game";

		activeLevel.levelNumber = levelDepth;
		onEndGame();
	}
	
	/// <summary>
	/// The target level, spawn point and depth reach the next Game state through State_Game's
	/// static fields.
	/// </summary>
	public void gotoLevel(string level = null, string spawnPoint = "", int levelDepth = 0)
	{
		nextState = "Game";

		State_Game.openLevel = level;
		State_Game.openLevelSpawnPoint = spawnPoint;
		State_Game.openLevelDepth = levelDepth;
		onEndGame();
	}
	
	/// <summary>
	/// Clears any pending level on the world map state before switching to it.
	/// </summary>
	public void gotoWorldMap()
	{
		nextState = "WorldMap";

		State_WorldMap.openLevel = null;
		State_WorldMap.openLevelSpawnPoint = string.Empty;
		State_WorldMap.openLevelDepth = 0;
		onEndGame();
	}
	
	/// <summary>
	/// clearGame runs first; it saves and nulls _self before the player snapshots are taken.
	/// </summary>
	public override void onEndGame()
	{
		clearGame();
		
		Console.unregisterCommand("addMoneyToPlayer");
		Console.unregisterCommand("setContinues");
		
		if(activeLevel.players == null)
		{
			// Four slots indexed by player key, so playing keys must lie in 0..3.
			activeLevel.players = new GameUnitEditorSavedata[4];
		}
		
		foreach(var pair in GamePlayManager.Self.activeGamePlayers)
		{
			if(pair.Value.playerRewiredInput.isPlaying == false)
				continue;

			// Each playing player's unit is stored as savedata, and instantiatePlayerPrefabs
			// rebuilds from it when the next level starts.
			activeLevel.players[pair.Key] = new GameUnitEditorSavedata(pair.Value.playerController.connector.gameUnit, true);
		}

		AmbientSettingsManager.Self.resetAmbient();
		GamePlayManager.gamePaused = false;
		
		if(AmbientSettingsManager.Self != null)
			AmbientSettingsManager.Self.setParametersByTemplate("Default");
		
		EvilGameManager.Self.gameStates.changeToState(nextState);
	}
	
	/// <summary>
	/// Hook called by saveAndCollect; the base saves nothing.
	/// </summary>
	public virtual void saveGameStatus()
	{		
	}
	
	public void saveAndCollect(bool collectGarbage = false)
	{
		saveGameStatus();
		if(collectGarbage)
		{
		   GC.Collect();
		}
	}

	/// <summary>
	/// Adds the minutes since startTime and then resets startTime, so the same span is never
	/// counted twice. Example: 90 seconds adds 1.5.
	/// </summary>
	public int addPartialPlayTime()
	{
		TorletraProfileSavegame.addPlayTime((EvilTimer.timers[0].time - startTime) / 60f);
		startTime = EvilTimer.timers[0].time;
		
		return TorletraProfileSavegame.getPlayTime();
	}
	
	/// <summary>
	/// Ends the session: saves, destroys the minimap, GUIs and menu, stops the meteor systems and
	/// adds the last stretch of play time.
	/// </summary>
	private void clearGame()
	{
		saveAndCollect();
		
		if(Minimap.Self != null)
			GameObject.Destroy(Minimap.Self.gameObject);
		
		GameInterface.destroyAllInterfaces();
		GamePlayManager.resetPauses();
		
		TorletraProfileSavegame.addPlayTime((EvilTimer.timers[0].time - startTime) / 60f);
		
		Gameplay.endlessLives = false;

		meteorSystems.Clear();
		
		FlyingNumbersGui.clearAllFlyingGuis();
		BaloonGui.clearAllBalloonGuis();
		TalkBalloonBehaviour.clearAllTalkBalloonGuis();
		LifeBarGui.clearAllLifeBarGuis();
		
		GameDialog.clearDialogs();
		
		EasingManager.removeEasingGroup("LEBLogics");
		
		if(ingameMenuGui != null)
			GameObject.Destroy(ingameMenuGui.gameObject);


		if (GameGui.Self!=null)
			GameGui.Self.destroy();
		TargetingBehaviour.onEndGame();
		
		// The pools are replaced with empty ones because onPreInitGame only adds to them; without
		// this, the next level would add every modifier a second time.
		currentPrefixesList = new Dictionary<string, EvilWRandom<AffixModifier>>(){{"pants",new EvilWRandom<AffixModifier>()},{"hat",new EvilWRandom<AffixModifier>()},{"chest",new EvilWRandom<AffixModifier>()},{"trinket",new EvilWRandom<AffixModifier>()},{"item",new EvilWRandom<AffixModifier>()},{"offhand",new EvilWRandom<AffixModifier>()}};
		currentSuffixesList = new Dictionary<string, EvilWRandom<AffixModifier>>(){{"pants",new EvilWRandom<AffixModifier>()},{"hat",new EvilWRandom<AffixModifier>()},{"chest",new EvilWRandom<AffixModifier>()},{"trinket",new EvilWRandom<AffixModifier>()},{"item",new EvilWRandom<AffixModifier>()},{"offhand",new EvilWRandom<AffixModifier>()}};
		currentTraitsList = new Dictionary<string, EvilWRandom<AffixModifier>>(){{"pants",new EvilWRandom<AffixModifier>()},{"hat",new EvilWRandom<AffixModifier>()},{"chest",new EvilWRandom<AffixModifier>()},{"trinket",new EvilWRandom<AffixModifier>()},{"itemSAME",new EvilWRandom<AffixModifier>()},{"itemOPPOSITE",new EvilWRandom<AffixModifier>()},{"item",new EvilWRandom<AffixModifier>()},{"offhand",new EvilWRandom<AffixModifier>()}};
		
		GC.Collect();
		
		_self = null;
		_isPlayingLevel = false;
	}
	
	/// <summary>
	/// Only the first playing player who presses "Open Menu" opens the pause menu, and only when
	/// the game has started and no interface or menu is open. Meteor systems check for a meteor
	/// every frame.
	/// </summary>
	public override void update()
	{
		foreach(var ply in GamePlayManager.Self.playingPlayers)
		{
			if(ply.playerRewiredInput.GetButtonDown("Open Menu") && gameStarted && PlayerController.currentlyOpenInterface == null && ingameMenuGui == null)
			{
				pause(ply);
				break;
			}
		}
		
		foreach(var meteorSys in meteorSystems.Values)
		{
			meteorSys.checkFireMeteor();
		}
	}
	
	/// <summary>
	/// State chosen by the goto methods and entered by onEndGame.
	/// </summary>
	protected string nextState = null;
	
	/// <summary>
	/// While set, update opens no new pause menu; clearGame destroys it.
	/// </summary>
	private IngameMenuGui ingameMenuGui;
	
	/// <summary>
	/// Does nothing if already paused. The first callback quits: it destroys the GUI, resets
	/// controllers in arena play, fades to white over one second, then clears the game and enters
	/// onQuitState. The second callback resumes by clearing the pause flag.
	/// </summary>
	private void pause(GamePlayManager.PlayerEntity pauseCaller = null)
	{
        if(GamePlayManager.gamePaused)
        {
            return;
        }

		GamePlayManager.gamePaused = true;
		
		ingameMenuGui = IngameMenuGui.create(new IngameMenuGui.OnClose(() =>
        {
			if(GameGui.Self != null)
        		GameGui.Self.destroy();

			if(ArenaGameplay.Self != null)
			{
				GamePlayManager.Self.resetAllControllersToSystem();
			}
			
			gameStarted = false;
        	
            EvilCameraManager.Self.FadeOutColor(Color.white, 1.0f, EasingType.Linear).setOnEasingComplete((easing) =>
            {		                        
				clearGame();
                EvilGameManager.Self.gameStates.changeToState(onQuitState);
            	GamePlayManager.gamePaused = false;
            });
		
            _self = null;
            AmbientSettingsManager.Self.resetAmbient();

        }), new IngameMenuGui.OnClose(() =>
        {
            GamePlayManager.gamePaused = false;
        }), pauseCaller);
	}
	
	/// <summary>
	/// Hook for subclasses; the base has no map position and returns an empty string.
	/// </summary>
	public virtual string getMapPosition()
	{
		return string.Empty;
	}
	
	/// <summary>
	/// Subclasses must override this; the base only logs an error naming the concrete type.
	/// </summary>
	public virtual void setMapPosition(string position)
	{
		Debug.LogError("SetMapPosition() not implemented in " + GetType());
	}
}
