using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;

// The screens of a level (issue 16): pause, the ends of a challenge and of an arena match, the dialogs, and the
// interfaces a player opens (inventory, map, beliefs, journal), opened as the game opens them.
public class LevelScreensTests
{
	// The Game state once its level has loaded. The level itself (scene, tiles, camera, hud) is the level job's: here
	// the gameplay runs in an empty scene holding what initializeGamePlay and the gameplay's onInitGame leave: the
	// shared inventory, the players' characters, a tile map and its minimap, the interfaces made ready, and a hud
	// that stays asleep.
	class LoadedLevel : State_Game
	{
		public override void onStateEnter()
		{
			SceneManager.Create();
			typeof(GamePlayManager).GetField("gameplay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GamePlayManager.Self, gameplay);
			gameplay.activeLevel.levelConfiguration = TORLETRALevels.levelGroups[gameplay.level][0];
			gameplay.activeLevel.levelConfiguration.levelId = gameplay.level;
			gameplay.activeLevel.levelConfiguration.levelsCount = TORLETRALevels.levelGroups[gameplay.level].Count;
			if (AmbientSettingsManager.Self == null)
				new GameObject("AmbientSettingsManager").AddComponent<AmbientSettingsManager>();
			if (TileMap3dManager.Self == null)
				new GameObject("TileMap3dManager").AddComponent<TileMap3dManager>();
			for (int x = 0; x < 8; x++)
				for (int y = 0; y < 6; y++)
					TileMap3dManager.Self.addTile(new TileMap3dManager.Tile("floor", 0, 0, new Tile3dBehaviour.Coord(x, y)));
			AsleepHud.install();
			BelsalorGameplay.sharedInventory = SceneManager.Self.AddGameUnit("sharedInventory", Vector3.zero, Quaternion.identity);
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

	// The hud of the level ("Gui/GameGui", the level job's): here a GameGui that never wakes.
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

	static void Run(string command, int frames = 0)
	{
		Commands.Run(command, TextWriter.Null);
		Host.RunFrames(frames);
	}

	static string[] Labels()
	{
		return GameHost.Screen.VisibleLabels().Select(l => l.text.Trim()).ToArray();
	}

	static string Text(string key)
	{
		return CatalogManager.Self[key];
	}

	// The boot to the main menu, a profile, the players joined (the keyboard, then gamepads) with their characters,
	// then the Game state with the gameplay made by the constructor given, on the level given.
	static T InLevel<T>(Func<T> gameplay, string level, params string[] characters) where T : BelsalorGameplay
	{
		log = new StringWriter();
		System.Console.SetError(log);
		TestBoot.Start(TestBoot.NewDataFolder("screens"));
		Host.RunFrames(10);
		Run("press Return", 300);
		TorletraProfileSavegame.load("1");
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

	static PlayerController Player(int number = 0)
	{
		return GamePlayManager.Self.activeGamePlayers[number].playerController;
	}

	static void NoException()
	{
		System.Console.SetError(new StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
		System.Console.WriteLine(log.ToString());
		Assert.True(!log.ToString().Contains("Exception:"), log.ToString());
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
		NoException();
	}
}
