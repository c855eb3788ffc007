/*
 * Drives the game from its menus through the host's commands and checks content loaded from
 * Resources and Lua: character selection, the world map's challenge node, the Arena's level choice
 * and player count, a perk and a stat set from a Lua function, and a boot that goes on past a
 * broken startup script. Most tests start at the play menu through ToPlayMenu, press keys or click
 * labels with some frames after each, and end by checking the error log they were handed.
 */
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using static Play;

// The game's content: the startup scripts reach the game through Lua, and the way from the play menu to a level
// (character selection, world map, Arena level choice) runs on the prefabs and catalog keys of Resources/.
public class ContentTests
{
	// A new world whose errors are kept.
	static StringWriter Restart()
	{
		// Standard error is pointed at this writer before the reset, so errors printed while the
		// new world boots are kept for the test's asserts.
		StringWriter log = new StringWriter();
		System.Console.SetError(log);
		TestBoot.Reset(TestBoot.NewDataFolder("content"));
		return log;
	}

	// The keyboard player joins with Confirm, moves to the next character, picks it; the countdown ends on the map.
	static void JoinAndPick(int moves)
	{
		// Confirm joins the keyboard player; each right press, with five frames after it, moves to
		// the next character, so moves of 1 picks the second one.
		Run("press Return", 5);
		for (int i = 0; i < moves; i++)
		{
			Run("press right", 5);
		}
		// The 300 frames give the start countdown time to finish on the world map.
		Run("press Return", 300);
	}

	[Fact]
	public void ChallengeOpensTheCharacterSelectionWhereAPlayerJoinsChangesAndPicks()
	{
		StringWriter log = ToPlayMenu("content");
		Run("click CHALLENGE", 60);
		Assert.Equal("SelectCharacter", GameHost.Screen.StateName());
		// Four join prompts show before anyone joins; the joining player's prompt gives way to the
		// character's name, hint and the KEYBOARD device label.
		Assert.Equal(4, Labels().Count(l => l == Text("PRESS_TO_JOIN")));

		Run("press Return", 5);
		Assert.Contains(Text("Coso"), Labels());
		Assert.Contains(Text("Coso_HINT"), Labels());
		Assert.Contains(Text("KEYBOARD"), Labels());
		Run("press right", 5);
		Assert.Contains(Text("Cosa"), Labels());
		Assert.Contains(Text("Cosa_HINT"), Labels());
		Assert.DoesNotContain(Text("Coso"), Labels());

		Run("press Return", 5);
		// Once every joined player has picked, the countdown label comes first among the labels.
		Assert.StartsWith(Text("STARTING_IN"), Labels()[0]);
		Host.RunFrames(300);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Assert.Equal("Cosa", GamePlayManager.Self.activeGamePlayers[0].selectedCharacter);
		NoException(log);
	}

	[Fact]
	public void TheWorldMapShowsTheChallengeNodeGoesBackToTheTeamAndEntersTheLevel()
	{
		StringWriter log = ToPlayMenu("content");
		Run("click CHALLENGE", 60);
		JoinAndPick(0);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Assert.Equal(new[] { Text("LVL_CH_VOLCANO"), Text("LVLDESC_CH_VOLCANO"), Text("WORLDMAP_ENTER"), Text("WORLDMAP_TEAM") }, Labels());
		Assert.Equal("CH_VOLCANO", WorldMapGui.Self.currentNode.id);

		Run("press Tab", 100);
		Assert.Equal("SelectCharacter", GameHost.Screen.StateName());
		JoinAndPick(0);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		NoException(log);

		// playing the level is the next job: the Game state is entered with the node's level
		Run("press Return", 100);
		Assert.Equal("Game", GameHost.Screen.StateName());
		Assert.IsType<ChallengeGameplay>(State_Game.gameplay);
		// The level id is read from the active level's configuration, falling back to the
		// gameplay's own level name when that id is null.
		Assert.Equal("CH_VOLCANO", State_Game.gameplay.activeLevel.levelConfiguration.levelId ?? State_Game.gameplay.level);
	}

	[Fact]
	public void ArenaListsItsLevelAndStartsWithTwoPlayersOnly()
	{
		StringWriter log = ToPlayMenu("content");
		Run("click ARENA", 60);
		Assert.Equal("SelectLevel", GameHost.Screen.StateName());
		Assert.Equal(new[] { Text("LVL_AR_PLAYGROUND_Description"), Text("LVL_AR_PLAYGROUND").ToUpper() }, Labels());

		Run("press Return", 60);
		Assert.Equal("SelectCharacter", GameHost.Screen.StateName());
		JoinAndPick(0);
		// A single player is not enough for the Arena: after the pick the screen stays on
		// character selection and asks for another.
		Assert.Equal("SelectCharacter", GameHost.Screen.StateName());
		Assert.Contains(Text("SELECT_A_CHARACTER"), Labels());

		Run("joystick");
		// The joystick command runs first, and the button name is then built from the joystick
		// count, taken as the new gamepad's number; its first press joins, the second picks.
		Run("press Joystick" + Rewired.ReInput.controllers.joystickCount + "Button0", 5);
		Assert.Contains(Text("CONTROLLER") + " " + Rewired.ReInput.controllers.joystickCount, Labels());
		Run("press Joystick" + Rewired.ReInput.controllers.joystickCount + "Button0", 5);
		Assert.StartsWith(Text("STARTING_IN"), Labels()[0]);
		NoException(log);

		// playing the level is the next job: the Game state is entered with both players
		Host.RunFrames(300);
		Assert.Equal("Game", GameHost.Screen.StateName());
		Assert.IsType<ArenaGameplay>(State_Game.gameplay);
		Assert.Equal(2, GamePlayManager.Self.playingPlayers.Count);
	}

	[Fact]
	public void APerkAndAStatGivenFromLuaShowOnTheUnitAndItsRulesRun()
	{
		StringWriter log = ToPlayMenu("content");
		GameUnit coso = GameUnitFactory.getEmptyGameUnit("Coso");
		// Coso's base skillPower is 35; the perk raises it to 45 and removing the perk brings it
		// back to 35.
		Assert.Equal(35, coso["StatsTier0"]["skillPower"].asInt);

		UniLua.ILuaState lua = LuaManager.getGameLua();
		Assert.Equal(UniLua.ThreadStatus.LUA_OK, lua.L_DoString(
			"function toughen(gu) gu:addPerk('class_warrior') StatsContainer.setStatVal(gu.rpgUnit.objectStats, 'StatsTier0', 'maxHP', 150) end"));
		// True means the function defined by the DoString above was found and called with the unit
		// as its argument.
		Assert.True(LuaManager.executeFunctionIfExists("toughen", coso));
		// Stats are recalculated after the Lua call and again after the perk is removed, and only
		// then are values read.
		coso.rpgUnit.calculateStats();

		Assert.True(coso.hasPerk("class_warrior"));
		Assert.Equal(150, coso["StatsTier0"]["maxHP"].asInt);
		Assert.Equal(45, coso["StatsTier0"]["skillPower"].asInt);
		Assert.Equal(1f, coso["Cumulative_TIMEDMODIFIER"]["currentMana"].asFloat);

		// the class perk is unique and permanent: removed, it goes and takes its bonus with it
		coso.removePerk("class_warrior");
		coso.rpgUnit.calculateStats();
		Assert.False(coso.hasPerk("class_warrior"));
		Assert.Equal(35, coso["StatsTier0"]["skillPower"].asInt);
		NoException(log);
	}

	[Fact]
	public void ALuaErrorInAStartupScriptIsLoggedWithItsNameAndTheBootGoesOn()
	{
		string resources = Path.Combine(Path.GetTempPath(), "scm-broken-" + Guid.NewGuid().ToString("N"));
		Boot.PointAtData(false);
		// The whole Resources tree is copied into a fresh temp folder, so the broken script is
		// added without touching the real data.
		foreach (string file in Directory.GetFiles(Resources.root, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(resources, Path.GetRelativePath(Resources.root, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// The name 0_broken is the text the logged Lua exception must carry.
		File.WriteAllText(Path.Combine(resources, "Lua", "GameStartup", "0_broken.lua"), "nothing.here()");
		StringWriter log = Restart();
		Boot.PointAtData(false);
		// Resources.root is set after PointAtData, so the boot scene reads the copy holding the
		// broken script.
		Resources.root = resources;
		Boot.OpenBootScene();
		Host.RunFrames(10);
		Run("press Return", 300);
		// Standard error is restored and the copy deleted before any assert, so a failing assert
		// leaves neither behind.
		System.Console.SetError(new StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
		Directory.Delete(resources, true);

		Assert.Contains("LUA EXCEPTION: System.Exception: 0_broken", log.ToString());
		// A blueprint still loaded and the main menu reached show the boot went on past the
		// failing script.
		Assert.NotNull(GameUnitFactory.getBlueprint("Coso"));
		Assert.Equal("MainMenu", GameHost.Screen.StateName());
	}
}
