using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;
using static Play;

// The services the game reports to: the achievements' counters (SCMAchievementsManager), kept by the game as it is
// played; with no Steam running they go nowhere else.
public class ServicesTests
{
	static int Counter(string id)
	{
		// The counters sit in a private field, read by reflection.
		FieldInfo stats = typeof(PlayerProfileManager).GetField("stats", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((Dictionary<string, PlayerProfileManager.Stat>)stats.GetValue(SCMAchievementsManager._Self))[id].value;
	}

	static void ConsoleCommand(string line)
	{
		// BackQuote opens the console before the line and closes it after.
		Run("press BackQuote", 30);
		Run("type " + line);
		Run("press Return", 5);
		Run("press BackQuote", 30);
	}

	// A challenge entered from the world map counts as begun; won level by level (the console's winchallenge), its
	// last level counts it as won, and the players are back on the world map.
	[Fact]
	public void AChallengeBegunAndWonCountsForTheAchievements()
	{
		TestBoot.ToWorldMap("services", true);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Assert.Equal(0, Counter("challengeCount"));

		Run("press Return", 400);
		Assert.Equal("Game", GameHost.Screen.StateName());
		// Counted on entering, before any win.
		Assert.Equal(1, Counter("challengeCount"));
		ConsoleCommand("winchallenge");
		Host.RunFrames(400);
		Assert.Equal(1, ChallengeGameplay.Self.activeLevel.levelNumber);
		// Winning the first level only moves on to the next; the win counts after the last one.
		Assert.Equal(0, Counter("challengeWinCount"));

		ConsoleCommand("winchallenge");
		Host.RunFrames(400);
		Assert.Equal("WorldMap", GameHost.Screen.StateName());
		Assert.Equal(1, Counter("challengeCount"));
		Assert.Equal(1, Counter("challengeWinCount"));
		Assert.Equal(0, Counter("arenaCount"));
		// No Steam is running.
		Assert.False(SteamWrapper.Self.initialized);
	}
}
