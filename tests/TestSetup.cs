// The engine stand-in is one world per process: tests that run frames take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Boots the start as a new process of the game would, for tests that boot more than once in one process: the
// engine's world emptied, the game's statics that a boot leaves behind set back, saves and prefs in the folder.
public static class TestBoot
{
	public static string NewDataFolder(string name)
	{
		// A new, uniquely named folder each call, so every boot starts with no saves.
		return System.IO.Directory.CreateTempSubdirectory("scm-" + name).FullName;
	}

	public static void Start(string data, bool editor = false)
	{
		// Statics and the world are set back before the boot reads them.
		Reset(data);
		GameHost.Boot.Start(editor);
	}

	// The boot, then a key past the intro: the main menu.
	public static void ToMainMenu(string data, bool editor = false)
	{
		Start(data, editor);
		// Ten frames before the key so the intro can take it; 300 after it to reach the menu.
		UnityEngine.Host.RunFrames(10);
		GameHost.Commands.Run("press Return", System.IO.TextWriter.Null);
		UnityEngine.Host.RunFrames(300);
	}

	// The boot, a profile in slot 1, PLAY, 1, CHALLENGE, the keyboard player joins and picks Coso: the world map.
	public static void ToWorldMap(string name, bool editor)
	{
		ToMainMenu(NewDataFolder(name), editor);
		// Slot 1 is loaded before PLAY, so clicking 1 opens the play menu and skips the
		// difficulty.
		TorletraProfileSavegame.load("1");
		foreach (string command in new[] { "click PLAY", "frames 60", "click 1", "frames 60", "click CHALLENGE", "frames 60", "press Return", "frames 5", "press Return", "frames 300" })
		{
			GameHost.Commands.Run(command, System.IO.TextWriter.Null);
		}
	}

	public static void Reset(string data)
	{
		// a level left in the middle keeps its pooled world-space guis and targets in statics
		FlyingNumbersGui.clearAllFlyingGuis();
		LifeBarGui.clearAllLifeBarGuis();
		BaloonGui.clearAllBalloonGuis();
		TalkBalloonBehaviour.clearAllTalkBalloonGuis();
		TargetingBehaviour.onEndGame();
		// the gamepads an earlier boot plugged in are gone: this boot's first one is Joystick1 again
		foreach (Rewired.Player p in Rewired.ReInput.players.AllPlayers)
			foreach (Rewired.Joystick joystick in System.Linq.Enumerable.ToArray(p.controllers.Joysticks))
				p.controllers.RemoveController(joystick);
		((System.Collections.IList)typeof(Rewired.ReInput.ControllerHelper).GetField("joysticks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Rewired.ReInput.controllers)).Clear();
		// The world is emptied only after the guis and targets held in statics have been cleared.
		UnityEngine.Host.Reset();
		// The player list is rebuilt from the new world.
		GamePlayManager.playerListIsDirty = true;
		GamePlayManager.gamePaused = false;
		// The main menu acts as on the first boot of a process.
		typeof(State_MainMenu).GetField("firstTime", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, true);
		Console._opened = false;
		Console.onConsoleToggled = null;
		// Null pools make the next boot build new ones; the old ones hold objects of the emptied
		// world.
		ResourceManager.usedGameObjectPool = null;
		ResourceManager.freeGameObjectPool = null;
		ResourceManager.poolIncrements = null;
		// Saves and prefs go to this folder.
		UnityEngine.Application.persistentDataPath = data;
	}
}

// What the tests that play do as the host does: a command, then frames; the labels a player reads; a catalog text;
// the player's character; no exception logged.
public static class Play
{
	public static void Run(string command, int frames = 0)
	{
		GameHost.Commands.Run(command, System.IO.TextWriter.Null);
		UnityEngine.Host.RunFrames(frames);
	}

	public static string[] Labels()
	{
		// Trimmed, unlike the Labels of the options and profile tests.
		return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(GameHost.Screen.VisibleLabels(), l => l.text.Trim()));
	}

	public static string Text(string key)
	{
		return CatalogManager.Self[key];
	}

	// A new boot past the intro to the main menu, with a profile in slot 1; the errors logged go to the writer.
	public static System.IO.StringWriter BootWithProfile(string name)
	{
		System.IO.StringWriter log = new System.IO.StringWriter();
		// Errors go to this writer until NoException sets the standard error back.
		System.Console.SetError(log);
		TestBoot.ToMainMenu(TestBoot.NewDataFolder(name));
		TorletraProfileSavegame.load("1");
		return log;
	}

	// BootWithProfile, then PLAY, 1: the play menu.
	public static System.IO.StringWriter ToPlayMenu(string name)
	{
		System.IO.StringWriter log = BootWithProfile(name);
		Run("click PLAY", 60);
		Run("click 1", 60);
		Xunit.Assert.Equal("PlayMenu", GameHost.Screen.StateName());
		return log;
	}

	public static PlayerController Player(int number = 0)
	{
		return GamePlayManager.Self.activeGamePlayers[number].playerController;
	}

	// The errors go to the standard error again; none of those logged was an exception.
	public static void NoException(System.IO.StringWriter log)
	{
		System.Console.SetError(new System.IO.StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
		// Only a logged "Exception:" fails the test; the whole log is the failure message.
		Xunit.Assert.True(!log.ToString().Contains("Exception:"), log.ToString());
	}
}
