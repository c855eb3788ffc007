/// <summary>
/// Counts live instances in a static field. The first Start saves the current music, plays
/// ThemeMetal, unlocks an achievement and turns on gameboy mode; destroying the last instance
/// restores the saved song and turns gameboy mode off.
/// </summary>
public class CosoboiModeScript : PerkScript {

	private static int activeCosoboiModes = 0;

	private static bool cosoboiModeActive;
	private static string oldSong;

	void Start () {
		if (activeCosoboiModes == 0) {
			startCosoboiMode();
		}
		activeCosoboiModes++;
	}

	void OnDestroy () {
		activeCosoboiModes--;
		if (activeCosoboiModes == 0) {
			stopCosoboiMode();
		}
	}

	void startCosoboiMode () {
		// The song is saved only on the transition from zero instances, so further instances
		// cannot overwrite it with ThemeMetal.
		oldSong = EvilAudioManager.Self.currentMusicName;
		cosoboiModeActive = true;
		EvilAudioManager.Self.PlayMusic("ThemeMetal", true);
		PlayerProfileManager.Self.unlockAchievement("RETROGAMEDIET");
		KonamiCodeManager.Self.SetGameboyMode(true);
	}

	void stopCosoboiMode () {
		cosoboiModeActive = false;
		EvilAudioManager.Self.PlayMusic(oldSong, true);
		KonamiCodeManager.Self.SetGameboyMode(false);
	}

}
