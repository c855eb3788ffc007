using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;
using static Play;

// The console's level commands, given in a challenge level reached as a player reaches it.
public class ConsoleLevelTests
{
	static string[] Logged(string command)
	{
		GameHost.Screen.NewLogLines().ToList();
		Console.Self.onCommand(command);
		return GameHost.Screen.NewLogLines().ToArray();
	}

	// The editor's boot, a profile, PLAY, 1, CHALLENGE, the keyboard player joins as Coso, the world map (unlockMap
	// there), ENTER: the level. Then: godmode keeps the player whole among spawned pawns that bite, killfield kills
	// them, the coins, a stat, the lives and the experience change, loot lists its tables, a missing argument is told.
	[Fact]
	public void TheLevelCommandsChangeWhatTheyName()
	{
		TestBoot.ToWorldMap("consolelevel", true);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Console.Self.onCommand("unlockMap");
		Assert.True(TorletraProfileSavegame.getLevelUnlocked("CH_VOLCANO"));
		Run("press Return", 300);
		Assert.Equal("Game", GameHost.Screen.StateName());

		PlayerController player = GamePlayManager.Self.activeGamePlayers[0].playerController;
		System.Func<CharacterController[]> pawnsNear = () => SceneManager.Self.gameUnits
			.Where(g => g.gameUnitID == "pawn" && Vector3.Distance(g.gameObject.transform.position, player.transform.position) < 6)
			.Select(g => g.gameObject.GetComponent<CharacterController>()).Where(c => !c.isDead()).ToArray();
		Console.Self.onCommand("godmode on");
		Assert.Contains(Logged("spawn pawn 3"), l => l.Contains("Spawned gameUnit \"pawn\" x3"));
		Host.RunFrames(300);
		Assert.True(pawnsNear().Length >= 3);
		Assert.Equal(player.maxHealthPoints, player.healthPoints);
		Console.Self.onCommand("killfield on");
		Host.RunFrames(60);
		Assert.Empty(pawnsNear());

		Console.Self.onCommand("setCoins 7");
		Console.Self.onCommand("addCoins 3");
		Assert.Equal(10, TorletraProfileSavegame.getDogCoins());
		Console.Self.onCommand("setstat coso StatsTier0.maxHP 250");
		Host.RunFrames(1);
		Assert.Equal(250, player.maxHealthPoints);
		int lives = Gameplay.lives;
		Console.Self.onCommand("addLives 3");
		Assert.Equal(lives + 3, Gameplay.lives);
		int experience = TorletraProfileSavegame.getExperiencePoints();
		Console.Self.onCommand("addExp 100");
		Assert.Equal(experience + 100, TorletraProfileSavegame.getExperiencePoints());
		Assert.Contains(Logged("addExp"), l => l.Contains("Missing parameter: value"));
		Assert.Contains(Logged("loot list"), l => l.Trim() == "equipment");
		Host.RunFrames(5);
		Assert.Equal("Game", GameHost.Screen.StateName());
	}
}
