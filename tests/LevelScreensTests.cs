using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;
using static Play;

// The screens of a level: pause, the ends of a challenge and of an arena match, the dialogs, and the
// interfaces a player opens (inventory, map, beliefs, journal), opened as the game opens them.
public class LevelScreensTests
{
	// The Game state once its level has loaded. The level itself (scene, tiles, camera, hud) is the level job's: here
	// the gameplay runs in an empty scene holding what initializeGamePlay, the gameplay's onPreInitGame and onInitGame
	// leave (their private parts reached as they do): the gameplay GamePlayManager runs and BelsalorGameplay.Self, the
	// level's configuration, an ambient manager, a tile map and its minimap, the shared inventory
	// (setupSharedInventory), the players' characters (PlayerController.create) and the interfaces made ready.
	class LoadedLevel : State_Game
	{
		public override void onStateEnter()
		{
			SceneManager.Create();
			typeof(GamePlayManager).GetField("gameplay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GamePlayManager.Self, gameplay);
			typeof(BelsalorGameplay).GetField("_self", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, gameplay);
			gameplay.activeLevel.levelConfiguration = TORLETRALevels.levelGroups[gameplay.level][gameplay.activeLevel.levelNumber];
			gameplay.activeLevel.levelConfiguration.levelId = gameplay.level;
			gameplay.activeLevel.levelConfiguration.levelsCount = TORLETRALevels.levelGroups[gameplay.level].Count;
			if (AmbientSettingsManager.Self == null)
				new GameObject("AmbientSettingsManager").AddComponent<AmbientSettingsManager>();
			if (TileMap3dManager.Self == null)
				new GameObject("TileMap3dManager").AddComponent<TileMap3dManager>();
			for (int x = 0; x < 8; x++)
				for (int y = 0; y < 6; y++)
					TileMap3dManager.Self.addTile(new TileMap3dManager.Tile("floor", 0, 0, new Tile3dBehaviour.Coord(x, y)));
			typeof(BelsalorGameplay).GetMethod("setupSharedInventory", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gameplay, new object[] { TorletraProfileSavegame.getSharedInventorySavedata() });
			foreach (KeyValuePair<int, GamePlayManager.PlayerEntity> player in GamePlayManager.Self.activeGamePlayers.Where(p => p.Value.playerRewiredInput.isPlaying))
			{
				PlayerController pc = PlayerController.create(player.Value.selectedCharacter, player.Value);
				player.Value.playerController = pc;
				pc.playerNumber = player.Key;
			}
			Minimap.create();
			RectOffset map = TileMap3dManager.Self.extents;
			Minimap.Self.addArea(new Tile3dBehaviour.Coord(map.left, map.top), map.right - map.left, map.bottom - map.top, string.Empty);
			GameInterface.precacheAllInterfaces();
			gameplay.gameStarted = true;
		}
	}

	// The hud of the level ("Gui/GameGui", the level job's), which the end of a challenge takes down: here a GameGui
	// that never wakes, put in after the players' deaths (which tell an awake hud of the experience).
	class AsleepHud : GameGui
	{
		public static void install()
		{
			GameObject go = new GameObject("GameGui");
			go.SetActive(false);
			_self = go.AddComponent<GameGui>();
		}
	}

	static StringWriter log;

	// The boot to the main menu, a profile, the players joined (the keyboard, then gamepads) with their characters,
	// then the Game state with the gameplay made by the constructor given, on the level given.
	static T InLevel<T>(Func<T> gameplay, string level, params string[] characters) where T : BelsalorGameplay
	{
		log = BootWithProfile("screens");
		for (int i = 0; i < characters.Length; i++)
		{
			Rewired.Controller device = i == 0 ? (Rewired.Controller)Rewired.ReInput.controllers.Keyboard : Rewired.ReInput.controllers.AttachJoystick();
			int slot = GamePlayManager.Self.tryToAddNewPlayer(device);
			GamePlayManager.Self.activeGamePlayers[slot].selectedCharacter = characters[i];
		}
		GamePlayManager.playerListIsDirty = true;
		T made = gameplay();
		made.level = level;
		State_Game.gameplay = made;
		EvilGameManager.Self.gameStates.addState(new LoadedLevel(), "Game");
		EvilGameManager.Self.gameStates.changeToState("Game");
		Host.RunFrames(10);
		return made;
	}

	// The unit's logic: a graph of the elements given, started as the unit's engine.
	static void StartLogic(GameUnit unit, params LEGraphElement[] elements)
	{
		LogicEngineGraph logic = new LogicEngineGraph();
		foreach (LEGraphElement element in elements)
		{
			logic.addGraphElement(element);
		}
		logic.myEngine = unit.connector;
		unit.connector.logicGraph = logic;
		logic.init();
		unit.connector.startEngine();
	}

	// Esc pauses the level (its timer stops) and opens the in-game menu; Esc again resumes. QUIT asks first; NO keeps
	// the menu, YES leaves for the world map.
	[Fact]
	public void EscPausesTheLevelAndTheMenuResumesOrQuitsToTheWorldMap()
	{
		InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		Run("press Escape", 30);
		Assert.True(GamePlayManager.gamePaused);
		Assert.Equal(new[] { Text("MENU_RESUME"), Text("MENU_VIDEO"), Text("MENU_AUDIO"), Text("MENU_GAMEPLAY"), Text("MENU_QUIT") }, Labels());
		float time = EvilTimer.time(0);
		Host.RunFrames(30);
		Assert.Equal(time, EvilTimer.time(0));

		Run("press Escape", 30);
		Assert.False(GamePlayManager.gamePaused);
		Assert.Empty(Labels());
		Assert.True(EvilTimer.time(0) > time);

		Run("press Escape", 30);
		Run("click " + Text("MENU_QUIT"), 5);
		Assert.Equal(Text("MENU_WANT_TO_QUIT"), Labels()[5]);
		Run("click " + Text("MENU_NO"), 5);
		Assert.Equal(5, Labels().Length);
		Run("click " + Text("MENU_QUIT"), 5);
		Run("click " + Text("MENU_YES"), 120);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Assert.False(GamePlayManager.gamePaused);
		NoException(log);
	}

	// With no lives left, the last player down ends the challenge (the console's lose: no lives, every player down):
	// the game-over screen (the game paused) offers RETRY, the level again from its first depth, and WORLD MAP.
	[Fact]
	public void NoLivesLeftEndsTheChallengeOnAScreenThatRetriesOrGoesToTheWorldMap()
	{
		ChallengeGameplay challenge = InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		Console.Self.onCommand("lose");
		AsleepHud.install();
		Host.RunFrames(150);
		Assert.True(GamePlayManager.gamePaused);
		Assert.Equal(new[] { Text("CHALLENGE_GAMEOVER"), "+0 [coin]", "+0 [coin]", Text("CHALLENGE_RETRY"), Text("CHALLENGE_WORLDMAP") }, Labels());

		Run("click " + Text("CHALLENGE_RETRY"), 200);
		Assert.Equal("Game", GameHost.Screen.StateName());
		Assert.Empty(Labels());
		Assert.False(GamePlayManager.gamePaused);
		Assert.True(challenge.gameStarted);
		Assert.Equal(0, challenge.activeLevel.levelNumber);
		Assert.False(Player().isDead());

		Console.Self.onCommand("lose");
		AsleepHud.install();
		Host.RunFrames(150);
		Run("click " + Text("CHALLENGE_WORLDMAP"), 120);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		NoException(log);
	}

	// What ArenaGameplay.onInitGame sets beside the hud: the scores and the places of the players.
	static ArenaGameplay ArenaStarted(ArenaGameplay arena)
	{
		ArenaGameplay.scores = GamePlayManager.Self.playingPlayers.ToDictionary(p => p.playerController.playerNumber, p => 0);
		typeof(ArenaGameplay).GetProperty("podio", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(arena, new string[ArenaGameplay.scores.Count]);
		return arena;
	}

	// A kill, then the match's end (the console's suddendeath: time is up) with a leader: the arena-complete screen
	// (the game paused) names the winner and the places; REMATCH goes back to the character selection and on to a
	// new match, MAIN MENU to the main menu.
	[Fact]
	public void TheArenaEndsOnTheWinnersScreenWhichOffersARematchOrTheMainMenu()
	{
		ArenaGameplay arena = ArenaStarted(InLevel(() => new ArenaGameplay(), "AR_PLAYGROUND", "Coso", "Cosa"));
		Player(0).die(Player(1));
		Console.Self.onCommand("suddendeath");
		Host.RunFrames(60);
		Assert.True(GamePlayManager.gamePaused);
		// (a character's taunt may show beside the screen)
		Assert.Equal(new[] { Text("ARENA_VICTORY_TEXT").Replace("$1", "Cosa"), "1° Cosa", "2° Coso", Text("ARENA_MAIN_MENU"), Text("ARENA_REMATCH") },
			Labels().SkipWhile(l => l != Text("ARENA_VICTORY_TEXT").Replace("$1", "Cosa")).Take(5));

		Run("click " + Text("ARENA_REMATCH"), 60);
		Assert.Equal("SelectCharacter", GameHost.Screen.StateName());
		Run("press Return", 5);
		Run("press Joystick1Button0", 5);
		Run("press Return", 5);
		Run("press Joystick1Button0", 300);
		Assert.Equal("Game", GameHost.Screen.StateName());
		Assert.NotSame(arena, State_Game.gameplay);

		ArenaStarted(ArenaGameplay.Self);
		Player(1).die(Player(0));
		Console.Self.onCommand("suddendeath");
		Host.RunFrames(60);
		Run("click " + Text("ARENA_MAIN_MENU"), 60);
		Assert.Equal("MainMenu", GameHost.Screen.StateName());
		NoException(log);
	}

	// A sign whose logic says two lines to the leading player: the dialog box types the first in, Skip shows it whole,
	// then goes to the next; past the last the box closes and the logic goes on.
	[Fact]
	public void ALogicSayBlockTalksToThePlayerInTheDialogBoxSkippedLineByLine()
	{
		InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		GameUnit sign = SceneManager.Self.AddGameUnit("placeholder", new Vector3(2, 0, 0), Quaternion.identity);
		sign.tag("sign");
		LEState talk = new LEState("InitState");
		LEBGameDialogSay say = new LEBGameDialogSay();
		say.properties["Text"].stringValue = "[N]Beware, traveller! Nobody crosses the bridge without paying the toll.[P]The lava is hot today.";
		say.properties["TalkToPlayerLead"].boolValue = true;
		talk.addBlock(say);
		LEState after = new LEState("Done");
		new LEConnector().connect(say.sockets["end"], after.inSocket);
		StartLogic(sign, talk, after);
		Host.RunFrames(5);

		Assert.NotNull(GameDialog.currentDialog);
		string first = "Beware, traveller! Nobody crosses the bridge without paying the toll.";
		Assert.True(Labels().Length == 1 && first.StartsWith(Labels()[0]) && Labels()[0].Length < 10);
		Host.RunFrames(20);
		Run("press Return", 2);
		Assert.Equal(new[] { first }, Labels());
		Run("press Return", 5);
		Run("press Return", 60);
		Assert.Equal(new[] { "The lava is hot today." }, Labels());
		Run("press Return", 5);
		Run("press Return", 60);
		Assert.Null(GameDialog.currentDialog);
		Assert.Empty(Labels());
		Assert.True(after.active);
		NoException(log);
	}

	// A logic sound block whose Loop is on keeps its sound playing past the sound's end.
	[Fact]
	public void ALogicSoundBlockLoopsItsSoundWhenLoopIsOn()
	{
		InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		GameUnit box = SceneManager.Self.AddGameUnit("placeholder", new Vector3(2, 0, 0), Quaternion.identity);
		LEState play = new LEState("InitState");
		LEBEvilSound sound = new LEBEvilSound();
		sound.properties["Group"].stringValue = "GLOBAL";
		sound.properties["Sound"].stringValue = "blip";
		sound.properties["Loop"].boolValue = true;
		play.addBlock(sound);
		StartLogic(box, play);
		Host.RunFrames(5);
		AudioSource source = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.clip != null && s.clip.name == "blip");
		Host.RunFrames((int)(source.clip.length * 60) + 30);
		Assert.True(source.isPlaying);
		NoException(log);
	}

	// An interface opens on its key (the game paused, the hud's place taken) and closes on it again.
	static void OpensAndCloses<T>(string key, Func<T> interfaceOf, Action whileOpen) where T : GameInterface
	{
		Run("press " + key, 5);
		T opened = interfaceOf();
		Assert.Same(opened, PlayerController.currentlyOpenInterface);
		Assert.True(opened.gameObject.activeInHierarchy);
		Assert.True(GamePlayManager.gamePaused);
		whileOpen();
		Run("press " + key, 5);
		Assert.Null(PlayerController.currentlyOpenInterface);
		Assert.False(opened.gameObject.activeInHierarchy);
		Assert.False(GamePlayManager.gamePaused);
		Assert.Empty(Labels());
	}

	// M: the map, the minimap seen through a view of its own; J: the journal.
	[Fact]
	public void MOpensTheMapAndJTheJournal()
	{
		InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		OpensAndCloses("M", () => MinimapGui.self, () =>
		{
			Assert.Equal(new[] { Text("MAP_TITLE") }, Labels());
			Camera view = Minimap.Self.GetComponentsInChildren<Camera>().Single();
			Assert.Same(view.targetTexture, MinimapGui.self.mapTexture.mainTexture);
			Assert.Equal(1 << GameOptions.minimapLayer, view.cullingMask);
			Assert.Contains(Minimap.Self.GetComponentsInChildren<MeshRenderer>(), r => r.gameObject.layer == GameOptions.minimapLayer && r.material.mainTexture != null);
		});
		OpensAndCloses("J", () => JournalInterface.self, () => Assert.Equal(new[] { Text("JOURNAL_TITLE"), Text("JOURNAL_EMPTY") }, Labels()));
		NoException(log);
	}

	// B: the belief trees the profile knows (a new one: the first). A click on a leaf spends a point on it and shows
	// its perk; APPLY acquires it: the perk is the player's (the dot beliefDot_maxHP: +5 life), the profile keeps the
	// tree and the points left.
	[Fact]
	public void BOpensTheBeliefTreesWhereAPointSpentAndAppliedGivesThePlayerItsPerk()
	{
		InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		int points = TorletraProfileSavegame.getUnspentDogPoints();
		int life = Player().connector["StatsTier0"]["maxHP"].asInt;
		OpensAndCloses("B", () => BeliefsInterface.self, () =>
		{
			string[] leaves = { "beliefDot_maxHP", "beliefDot_physicalArmor", "beliefDot_maxMana", "belief_ArmorOnHitReceived", "belief_HealingBoostOnEat" };
			Assert.Equal(new[] { Text("BELIEFS_TITLE"), Text("BELIEFS_UNSPENT_POINTS"), points.ToString(), Text("BELIEF_CARAVAN") }
				.Concat(leaves.Select(Text)).Concat(new[] { Text("BELIEFS_APPLY"), Text("BELIEFS_REVERT") }), Labels());

			Run("click " + Text("beliefDot_maxHP"), 2);
			Assert.Contains((points - 1).ToString(), Labels());
			Assert.Contains(Text("beliefDot_maxHP_PerkDescription") + "\nPending", Labels());
			Run("click " + Text("BELIEFS_APPLY"), 2);
		});
		Host.RunFrames(2);
		Assert.Equal(life + 5, Player().connector["StatsTier0"]["maxHP"].asInt);
		Assert.Equal(points - 1, TorletraProfileSavegame.getUnspentDogPoints());
		Assert.Equal(BeliefTreeLeaf.LeafState.Acquired, TorletraProfileSavegame.getSavedBeliefTrees()[0].leaves[0].state);
		NoException(log);
	}

	// I: the inventory. An item picked up waits in the shared backpack; the inspector names the item under the
	// pointer; a click on it (the mouse's left button: Equip Item) wears it, and the hat's perk raises the life on the
	// character page. E turns to the stats page.
	[Fact]
	public void IOpensTheInventoryWhereWearingAnItemChangesTheStats()
	{
		InLevel(() => new ChallengeGameplay(), "CH_VOLCANO", "Coso");
		GameUnit hat = SceneManager.Self.AddGameUnit("paperHat", Vector3.zero, Quaternion.identity);
		Assert.True(Player().addToInventory(hat));
		OpensAndCloses("I", () => SCMInventory.self, () =>
		{
			Assert.Contains(Text("Coso"), Labels());
			Assert.Contains("100/100", Labels());
			GuiGameUnit item = SCMInventory.self.backpackPanels[0].GetComponentsInChildren<GuiGameUnit>().Single();
			Assert.Same(hat, item.gameUnit);
			UICamera.hoveredObject = item.gameObject;
			Host.RunFrames(1);
			Assert.Contains(Text("paperHat"), Labels());

			Run("hold Mouse0");
			Run("release Mouse0");
			UICamera.Click(item.gameObject);
			Host.RunFrames(2);
			Assert.Same(hat, Player().connector.gameUnit.rpgUnit.inventory["Equipment"].slots[0]);
			Assert.Empty(SCMInventory.self.backpackPanels[0].GetComponentsInChildren<GuiGameUnit>());
			Assert.Contains(SCMInventory.self.equipPanel.GetComponentsInChildren<GuiGameUnit>(), g => g.gameUnit == hat);
			Assert.Contains("100/110", Labels());

			Run("press E", 2);
			Assert.Contains(Text("MENU_CHARACTER_SHEET_STATS"), Labels());
			Assert.Contains(" " + Text("maxHP") + " ", GameHost.Screen.VisibleLabels().Select(l => l.text));
			Assert.Contains("110", Labels());
		});
		NoException(log);
	}
}
