/*
 * Opens the game's social and community pages. Steam builds open each page in the Steam overlay,
 * and other builds open it in the system browser through Application.OpenURL.
 */
using UnityEngine;

public class socialLinks : MonoBehaviour
{
	public void openFacebook()
	{
		if (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.STEAM)
		{
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://www.facebook.com/superbelsalor");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/superbelsalor");
		}
	}
	public void openTwitter()
	{
		if (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.STEAM)
		{
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://twitter.com/superbelsalor");
		}
		else
		{
			Application.OpenURL("https://twitter.com/superbelsalor");
		}
	}
	public void openSteam()
	{
		if (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.STEAM)
		{
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/336440");
		}
		else
		{
			Application.OpenURL("http://steamcommunity.com/app/336440");
		}
	}

	public void reportBugs()
	{
		if (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.STEAM)
		{
			// The language name is lowercased before the comparison, so Italian in any letter case
			// picks one discussion thread and every other language gets the other.
			if (CatalogManager.currentLanguage.ToLower() == "italian")
			{
				Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/336440/discussions/0/521643320370902519/");
			}
			else
			{
				Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/336440/discussions/0/521643320371335691/");
			}
		}
		else
		{
			// Non-Steam builds ignore the language and open a single bug-report web page.
			Application.OpenURL("http://www.studio.example/bug-report");
		}
	}
}
