using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using Rewired;
using UnityEngine;
using Xunit;

public class ConsoleTests
{
	// The editor's boot scene, with a scratch save folder.
	static void bootInEditor()
	{
		TestBoot.Start(TestBoot.NewDataFolder("console"), true);
		Host.RunFrames(5);
	}

	/// <summary>
	/// The host writes a command's output into this writer, which is new for each call, so the
	/// string holds only that command's output.
	/// </summary>
	static string run(string command)
	{
		StringWriter output = new StringWriter();
		Commands.Run(command, output);
		return output.ToString();
	}

	// The toggle key opens the console, the players' maps go off, a typed line runs on Return and shows, a console
	// button runs its command, the key closes it again.
	[Fact]
	public void ALineTypedIntoTheOpenConsoleRunsOnReturn()
	{
		bootInEditor();
		// Before the toggle, no console button shows.
		Assert.DoesNotContain("[Help]", run("screen"));

		run("press BackQuote");
		Host.RunFrames(30);
		Assert.True(Console.opened);
		// Read while the console is open, so that the check after it closes looks at the same map
		// objects.
		List<ControllerMap> maps = ReInput.players.AllPlayers.SelectMany(p => p.controllers.maps.GetAllMaps()).ToList();
		Assert.NotEmpty(maps);
		Assert.All(maps, m => Assert.False(m.enabled));

		run("type sysinfo");
		run("press Return");
		run("type nosuch 1");
		run("press Return");
		string screen = run("screen");
		Assert.Contains("System Info", screen);
		Assert.Contains("ERROR: Command <nosuch> not found", screen);

		// Reads the log lines shown so far and drops them, so the check below sees only what the
		// Help button logged.
		GameHost.Screen.NewLogLines().ToList();
		run("click Help");
		Assert.Contains(GameHost.Screen.NewLogLines(), l => l.Contains("Available commands"));

		run("press BackQuote");
		Host.RunFrames(30);
		Assert.False(Console.opened);
		Assert.DoesNotContain("[Help]", run("screen"));
		Assert.Contains(maps, m => m.enabled);
	}

	// PageUp moves the shown page back a page: the newest lines leave it.
	[Fact]
	public void PageUpShowsTheEarlierPageOnly()
	{
		bootInEditor();
		run("press BackQuote");
		Host.RunFrames(30);
		run("type help");
		run("press Return");
		run("type sysinfo");
		run("press Return");
		Assert.Contains("System Info", run("screen"));

		// The help list came before sysinfo, so it sits on the earlier page.
		run("press PageUp");
		string screen = run("screen");
		Assert.Contains("Available commands", screen);
		Assert.DoesNotContain("System Info", screen);
	}

	// With a profile loaded (as the load menu does), the unlockable-items commands change it and the pooler lists.
	[Fact]
	public void TheMenuCommandsChangeTheProfilesUnlockableItems()
	{
		bootInEditor();
		// Every command below reads and writes this profile, so it must be loaded first.
		TorletraProfileSavegame.load("1");
		UnlockableItemsManager.Item daw = UnlockableItemsManager.Self.get("Daw");
		// Made secret, so that discoverAllSecretItems has an item to turn into a locked one.
		daw.mode = UnlockableItemsManager.Item.Mode.secret;

		Console.Self.onCommand("unlockAllItems");
		Console.Self.onCommand("discoverAllSecretItems");
		Assert.True(daw.isUnlocked());
		Assert.Equal(1, TorletraProfileSavegame.GetInt("UnlockableItem.Culocane.unlocked"));
		Assert.Equal(UnlockableItemsManager.Item.Mode.locked, daw.mode);
		Assert.Equal(1, TorletraProfileSavegame.GetInt("UnlockableItem.Daw.discovered"));

		Console.Self.onCommand("lockAllItems");
		Console.Self.onCommand("resetAllSecretItems");
		Assert.False(daw.isUnlocked());
		Assert.Equal(0, TorletraProfileSavegame.GetInt("UnlockableItem.Culocane.unlocked"));
		Assert.Equal(0, TorletraProfileSavegame.GetInt("UnlockableItem.Daw.discovered"));

		// Drops the lines logged so far; the check sees only the pooler's list.
		GameHost.Screen.NewLogLines().ToList();
		Console.Self.onCommand("poolermanager list");
		Assert.Contains(GameHost.Screen.NewLogLines(), l => l.StartsWith("Object") && l.Contains("Used"));
	}
}
