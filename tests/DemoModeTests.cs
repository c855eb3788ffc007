using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

// Demo mode (GameOptions.demoMode, the host's --demo): the demo savegames and the attract video.
public class DemoModeTests
{
	// The main menu imports the demo savegames from ./DemoConfig/; 30 s without input start the attract video,
	// which goes back to the main menu after 10 s or on Cancel.
	[Fact]
	public void IdleMenusPlayTheAttractVideoUntilCancelOrItsEnd()
	{
		string working = Directory.GetCurrentDirectory();
		// The demo savegames are read from ./DemoConfig relative to the working directory, so the
		// test moves into a temporary folder.
		string demoFolder = Directory.CreateTempSubdirectory("scm-demo").FullName;
		try
		{
			Directory.SetCurrentDirectory(demoFolder);
			Directory.CreateDirectory("DemoConfig");
			File.WriteAllText("DemoConfig/2.demo", "demo profile");
			TestBoot.Start(TestBoot.NewDataFolder("demo-saves"));
			GameOptions.Self.demoMode = true;
			Host.RunFrames(10);
			Commands.Run("press Return", TextWriter.Null);
			Host.RunFrames(300);
			Assert.Equal("MainMenu", GameHost.Screen.StateName());
			// 2.demo becomes 2.savegame in the persistent data path, with its content unchanged.
			Assert.Equal("demo profile", File.ReadAllText(Path.Combine(Application.persistentDataPath, "2.savegame")));

			// 30 s at 60 frames a second.
			Host.RunFrames(30 * 60);
			Assert.Equal("AttractModeVideo", GameHost.Screen.StateName());
			Commands.Run("press Backspace", TextWriter.Null);
			Host.RunFrames(60);
			Assert.Equal("MainMenu", GameHost.Screen.StateName());

			Commands.Run("click PLAY", TextWriter.Null);
			Host.RunFrames(31 * 60);
			Assert.Equal("AttractModeVideo", GameHost.Screen.StateName());
			// With no input the video ends on its own after 10 s.
			Host.RunFrames(10 * 60);
			Assert.Equal("MainMenu", GameHost.Screen.StateName());
		}
		finally
		{
			// The working directory belongs to the whole process, so it is put back even when an
			// assert fails.
			Directory.SetCurrentDirectory(working);
		}
	}
}
