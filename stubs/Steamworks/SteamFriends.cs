// Stands in for Steamworks.NET's SteamFriends: plain: the Steam client is a service that is not here, so the overlay
// is not opened; the page it was asked for is logged.
using UnityEngine;

namespace Steamworks
{
	public static class SteamFriends
	{
		public static void ActivateGameOverlayToWebPage(string url)
		{
			Debug.Log("Steam overlay: " + url);
		}
	}
}
