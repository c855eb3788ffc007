using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's profile on the platform: where the savegames live, the stats the game counts and the achievements
/// it unlocks. Once init gets the platform (Steam), stats and achievements go to it as they change; those from
/// before init go with it.
/// </summary>
public class PlayerProfileManager : MonoBehaviour
{
	public class Stat
	{
		public enum Type { Int }

		public Type type;
		public int value;

		public Stat(Type type)
		{
			this.type = type;
		}
	}

	private static PlayerProfileManager self;

	public static PlayerProfileManager Self
	{
		get { return UtilityMethods.findOrCreate(ref self); }
	}

	// The folder of the savegames, with a separator at its end.
	public static string savefilesPath
	{
		get { return Application.persistentDataPath + "/"; }
	}

	protected Dictionary<string, Stat> stats = new Dictionary<string, Stat>();
	protected List<string> achievements = new List<string>();
	private SteamWrapper platform;

	protected virtual void Awake()
	{
		self = this;
	}

	public void init(SteamWrapper steam)
	{
		platform = steam;
		foreach (string id in achievements)
			platform.setAchievement(id);
		foreach (KeyValuePair<string, Stat> stat in stats)
			platform.setStat(stat.Key, stat.Value.value);
	}

	public void incrementStat(string id, int amount)
	{
		stats[id].value += amount;
		if (platform != null)
			platform.setStat(id, stats[id].value);
	}

	public void unlockAchievement(string id)
	{
		if (achievements.Contains(id))
			return;
		achievements.Add(id);
		if (platform != null)
			platform.setAchievement(id);
	}
}
