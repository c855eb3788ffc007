using UnityEngine;
using System.Globalization;

/// <summary>
/// The player's audio settings (master, music and effects volumes, music and effects mutes), kept in the
/// preferences and applied to EvilAudioManager (full volumes, nothing muted, until the player changes them).
/// </summary>
public class AudioSettings
{
	public static void loadAndApply()
	{
		EvilAudioManager audio = EvilAudioManager.Self;
		// nothing saved yet (first boot): full volumes, nothing muted
		string saved = EvilPlayerPrefs.HasKey("AudioSettings") ? EvilPlayerPrefs.GetString("AudioSettings") : "1,1,1,False,False";
		string[] data = saved.Split(',');
		if (audio == null || data.Length < 5)
			return;

		float master, music, sfx;
		bool muteMusic, muteSfx;
		if (!float.TryParse(data[0], NumberStyles.Float, CultureInfo.InvariantCulture, out master) ||
		    !float.TryParse(data[1], NumberStyles.Float, CultureInfo.InvariantCulture, out music) ||
		    !float.TryParse(data[2], NumberStyles.Float, CultureInfo.InvariantCulture, out sfx) ||
		    !bool.TryParse(data[3], out muteMusic) || !bool.TryParse(data[4], out muteSfx))
			return;

		audio.masterAudioVolume = master;
		audio.maxMusicVolume = music;
		audio.SetAllSfxGroupsMaxVolume(sfx);
		audio.MuteMusic(muteMusic);
		audio.MuteAllSFXs(muteSfx);
	}

	public static void saveCurrentAudioSettings()
	{
		EvilAudioManager audio = EvilAudioManager.Self;
		EvilPlayerPrefs.SetString("AudioSettings", string.Join(",",
			audio.masterAudioVolume.ToString(CultureInfo.InvariantCulture),
			audio.getLinearMusicMaxVolume().ToString(CultureInfo.InvariantCulture),
			audio.SFXS[0].GetLinearGroupMaxVolume().ToString(CultureInfo.InvariantCulture),
			audio.mutedMusic.ToString(),
			audio.mutedAllSfx.ToString()));
		EvilPlayerPrefs.Save();
	}

	public static void toggleMuteMusic()
	{
		EvilAudioManager.Self.MuteMusic(!EvilAudioManager.Self.mutedMusic);
	}

	public static void toggleMuteSfx()
	{
		EvilAudioManager.Self.MuteAllSFXs(!EvilAudioManager.Self.mutedAllSfx);
	}
}
