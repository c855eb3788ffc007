using UnityEngine;
using Steamworks;

/// <summary>
/// What the game asks of Steam: it starts the Steam API when it wakes, runs its callbacks every frame, and passes on
/// achievements and stats. Where Steam does not start, nothing is passed on.
/// </summary>
public class SteamWrapper : MonoBehaviour
{
	private static SteamWrapper self;

	public static SteamWrapper Self
	{
		get { return UtilityMethods.findOrCreate(ref self); }
	}

	public bool initialized { get; private set; }

	void Awake()
	{
		self = this;
		initialized = SteamAPI.Init();
	}

	void Update()
	{
		if (initialized)
			SteamAPI.RunCallbacks();
	}

	void OnDestroy()
	{
		if (initialized)
			SteamAPI.Shutdown();
		initialized = false;
	}

	public void setAchievement(string id)
	{
		if (initialized)
		{
			SteamUserStats.SetAchievement(id);
			SteamUserStats.StoreStats();
		}
	}

	public void setStat(string id, int value)
	{
		if (initialized)
		{
			SteamUserStats.SetStat(id, value);
			SteamUserStats.StoreStats();
		}
	}
}
