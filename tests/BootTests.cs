using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class BootTests
{
	// The start's own boot, then a key past the intro: the main menu shows its buttons.
	[Fact]
	public void TheGameBootsThroughTheIntroToTheMainMenu()
	{
		TestBoot.Start(TestBoot.NewDataFolder("boot"));
		Host.RunFrames(10);
		Assert.Equal("Intro", GameHost.Screen.StateName());

		Commands.Run("press Return", TextWriter.Null);
		Host.RunFrames(300);

		Assert.Equal("MainMenu", GameHost.Screen.StateName());
		string[] buttons = GameHost.Screen.VisibleLabels().Where(l => GameHost.Screen.ButtonOf(l) != null).Select(l => l.text).ToArray();
		Assert.Equal(new[] { "PLAY", "OPTIONS", "CREDITS", "QUIT" }, buttons);
	}
}
