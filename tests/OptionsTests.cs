/*
 * Drives the options screens through host text commands, checks the labels on screen and the
 * values left in PlayerPrefs, and in one test starts a second process on the same folder to see
 * that a choice survives a restart. Each test boots from its own new data folder and deletes it at
 * the end. The video test changes process-wide screen and quality settings and sets them back
 * itself.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;

// The options screens as a player reaches them from the main menu, each from a fresh data folder.
public class OptionsTests
{
	/// <summary>
	/// Output is discarded and no frames run, so callers add "frames N" where the screen needs time
	/// to change.
	/// </summary>
	static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Commands.Run(command, TextWriter.Null);
		}
	}

	static string[] Labels()
	{
		return GameHost.Screen.VisibleLabels().Select(l => l.text).ToArray();
	}

	/// <summary>
	/// Each button click is followed by 120 frames so the next screen is showing before the next
	/// click.
	/// </summary>
	static void Open(string data, params string[] buttons)
	{
		TestBoot.ToMainMenu(data);
		foreach (string button in buttons)
		{
			Run("click " + button, "frames 120");
		}
	}

	[Fact]
	public void TheLanguageButtonRedrawsTheMenuInItalianAndTheChoiceOutlivesARestart()
	{
		string data = TestBoot.NewDataFolder("options");
		Open(data, "OPTIONS");
		Assert.Equal("Options", GameHost.Screen.StateName());
		Assert.Equal(new[] { "CONTROLS", "VIDEO", "AUDIO", "English", "LANGUAGE", "BACK" }, Labels());

		// The language button is labelled with the current language; clicking it redraws the
		// labels at once, with no frames run.
		Run("click English");
		Assert.Equal(new[] { "COMANDI", "VIDEO", "AUDIO", "Italian", "LINGUA", "INDIETRO" }, Labels());
		Assert.Equal("Italian", PlayerPrefs.GetString("Language"));

		Run("click INDIETRO", "frames 120");
		Assert.Equal("MainMenu", GameHost.Screen.StateName());
		// A second boot on the same folder reads the saved language, so the main menu comes up in
		// Italian.
		TestBoot.ToMainMenu(data);
		Assert.Equal(new[] { "GIOCA", "OPZIONI", "RICONOSCIMENTI", "ESCI" }, Labels());
		Directory.Delete(data, true);
	}

	// The rebinding's restart runs the start itself again, as a new process, on the same data folder.
	static string RunHostProcess(string data, string commands)
	{
		// The commands are written to standard input, which is then closed so the host process
		// ends after the last one; standard output is read to the end before waiting, so a full
		// pipe cannot stall the child.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Boot).Assembly.Location + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Directory.GetCurrentDirectory()
		};
		start.Environment["SCM_DATA"] = data;
		using (Process host = Process.Start(start))
		{
			host.StandardInput.Write(commands);
			host.StandardInput.Close();
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void AKeyRebindsAnActionSwapsOnAClashIsSavedAndResets()
	{
		string data = TestBoot.NewDataFolder("options");
		Open(data, "OPTIONS", "CONTROLS", "KEYBOARD");
		string[] keys = { "W", "MOVE UP", "S", "MOVE DOWN", "D", "MOVE RIGHT", "A", "MOVE LEFT", "Space", "SPECIAL ABILITY", "I", "INVENTORY",
			"M", "MAP", "B", "BELIEFS", "J", "JOURNAL", "P", "PANIC", "Q", "PREVIOUS ITEM", "E", "NEXT ITEM" };
		// Keys and actions alternate as label pairs, so 24 labels from "W" on cover all 12
		// actions.
		Assert.Equal(keys, Labels().SkipWhile(l => l != "W").Take(24).ToArray());

		// Escape is not taken: the action keeps its key until another one is pressed
		Run("click MOVE UP", "press Escape");
		// The label just before the action's own label is the key slot, which now shows the
		// prompt.
		Assert.Contains("Press a key", Labels()[Labels().ToList().IndexOf("MOVE UP") - 1]);
		Assert.Equal(KeyCode.W, ControlsMenuGuiRewired.getKeyboardKeyForAction("Move Vertical"));
		Run("press K");
		Assert.Equal(KeyCode.K, ControlsMenuGuiRewired.getKeyboardKeyForAction("Move Vertical"));
		// K already moves up, so giving it to MOVE DOWN swaps the keys: the positive pole gets S
		// back and the negative pole gets K.
		Run("click MOVE DOWN", "press K");
		Assert.Equal(KeyCode.S, ControlsMenuGuiRewired.getKeyboardKeyForAction("Move Vertical"));
		Assert.Equal(KeyCode.K, ControlsMenuGuiRewired.getKeyboardKeyForAction("Move Vertical", Rewired.Pole.Negative));

		Run("click BACK", "click BACK");
		// Two BACKs leave the keyboard and controls screens, and leaving saves the map to
		// PlayerPrefs.
		Assert.Contains("1,Negative,K", PlayerPrefs.GetString("RewiredMap_9999999_Keyboard_Default_Default"));
		string afterRestart = RunHostProcess(data, "press Return\nframes 300\nclick OPTIONS\nframes 120\nclick CONTROLS\nclick KEYBOARD\nscreen\n");
		Assert.Contains("[S]\n  [MOVE UP]\n  [K]\n  [MOVE DOWN]\n", afterRestart);

		// This process is still on the options screen, so RESET here brings back the default keys.
		Run("click CONTROLS", "click KEYBOARD", "click RESET");
		Assert.Equal(keys, Labels().SkipWhile(l => l != "W").Take(24).ToArray());
		Run("click BACK");
		Assert.Contains("1,Negative,S", PlayerPrefs.GetString("RewiredMap_9999999_Keyboard_Default_Default"));
		Directory.Delete(data, true);
	}

	[Fact]
	public void ApplyAsksToKeepTheVideoSettingsAndCancelOrTimeoutRevert()
	{
		// as a new process starts: the window it opens, the best quality
		UnityEngine.Screen.SetResolution(1280, 720, false);
		QualitySettings.SetQualityLevel(5);
		string data = TestBoot.NewDataFolder("options");
		Open(data, "OPTIONS", "VIDEO");
		// Each click steps a setting to its next value: Fantastic to Fastest, 1280x720 to
		// 1920x1080, WINDOW to FULLSCREEN; APPLY applies them at once and starts the countdown at
		// 10.
		Run("click Fantastic", "click 1280x720", "click WINDOW", "click APPLY");
		Assert.Equal(new[] { "Fastest", "QUALITY", "1920x1080", "RESOLUTION", "FULLSCREEN", "SCREEN MODE", "APPLY", "BACK", "Keep these video settings?", "10", "KEEP", "REVERT" }, Labels());
		Assert.Equal(1920, UnityEngine.Screen.width);
		Run("frames 120");
		// After 120 frames the countdown has gone from 10 to 8.
		Assert.Contains("8", Labels());

		Run("click REVERT");
		Assert.Equal(1280, UnityEngine.Screen.width);
		Assert.False(UnityEngine.Screen.fullScreen);
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		// REVERT restores 1280 wide, windowed, quality 5, and stores nothing.
		Assert.False(PlayerPrefs.HasKey("VideoSettings"));

		Run("click APPLY", "click KEEP");
		// The kept settings are stored as width, height and fullscreen, then the quality level on
		// a second line.
		Assert.Equal("1920,1080,True\n0", PlayerPrefs.GetString("VideoSettings"));

		Run("click Fastest", "click APPLY");
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		// Letting the countdown run out reverts to the last kept settings, quality 0, and closes
		// the dialog.
		Run("frames 610");
		Assert.DoesNotContain("KEEP", Labels());
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		// Screen and quality settings are process-wide, so the starting values are put back for
		// the tests that follow.
		UnityEngine.Screen.SetResolution(1280, 720, false);
		QualitySettings.SetQualityLevel(5);
		Directory.Delete(data, true);
	}

	[Fact]
	public void TheArrowsChangeTheVolumesTheMutesToggleAndTheNextBootAppliesThem()
	{
		string data = TestBoot.NewDataFolder("options");
		Open(data, "OPTIONS", "AUDIO");
		Assert.Equal(new[] { "MASTER VOLUME 100", "MUSIC 100", "EFFECTS 100", "MUTE MUSIC OFF", "MUTE EFFECTS OFF", "BACK" }, Labels());

		// Each click names the label as it reads at that moment; < and > move by 5 and stop at
		// 100. Master: 100 to 95 to 90, > to 95, < to 90. Effects: > at 100 stays 100, then <
		// gives 95.
		Run("click < MASTER VOLUME 100", "click < MASTER VOLUME 95", "click MASTER VOLUME 90 >", "click < MASTER VOLUME 95",
			"click < MUSIC 100", "click EFFECTS 100 >", "click < EFFECTS 100", "click MUTE MUSIC OFF");
		Assert.Equal(new[] { "MASTER VOLUME 90", "MUSIC 95", "EFFECTS 95", "MUTE MUSIC ON", "MUTE EFFECTS OFF", "BACK" }, Labels());

		Run("click BACK", "frames 120");
		Assert.Equal("MainMenu", GameHost.Screen.StateName());
		TestBoot.ToMainMenu(data);
		// A volume of 90 on screen is a master volume of 0.9 after the reboot.
		Assert.Equal(0.9f, EvilAudioManager.Self.masterAudioVolume, 3);
		Assert.True(EvilAudioManager.Self.mutedMusic);
		Run("click OPTIONS", "frames 120", "click AUDIO", "frames 120");
		Assert.Equal(new[] { "MASTER VOLUME 90", "MUSIC 95", "EFFECTS 95", "MUTE MUSIC ON", "MUTE EFFECTS OFF", "BACK" }, Labels());
		Directory.Delete(data, true);
	}
}
