// Stands in for Steamworks.NET's SteamAPI and SteamUserStats: plain: the Steam client is a service that is not
// here, so the API never starts, and stats and achievements are not stored.
namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}

	public static class SteamUserStats
	{
		public static bool SetAchievement(string name)
		{
			return false;
		}

		public static bool SetStat(string name, int data)
		{
			return false;
		}

		public static bool StoreStats()
		{
			return false;
		}
	}
}
