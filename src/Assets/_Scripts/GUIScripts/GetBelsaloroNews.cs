/*
 * Fetches a news text over HTTP when the object starts and passes it to the NewsFader on the same
 * object. If the request reports an error, it shows a localized catalog string instead.
 */
using UnityEngine;
using System.Collections;

public class GetBelsaloroNews : MonoBehaviour 
{
	public string container;
	public string fallbackCatalogId;
	
	private NewsFader myNewsFader;
	
	void Awake () 
	{
		myNewsFader = GetComponent<NewsFader>();
	}
	
	IEnumerator Start ()
	{
		// Any build platform other than the three listed keeps the "pc" value.
		string platform = "pc";
		switch ( GameOptions.Self.getBuildPlatform() )
		{
			case GameOptions.BuildPlatform.PS4: platform = "ps4"; break;
			case GameOptions.BuildPlatform.XBOXONE: platform = "xboxone"; break;
			case GameOptions.BuildPlatform.WIIU: platform = "WIIU"; break;
		}
		WWW www = new WWW("http://dev.news.example/belsaloro/news.php?container="+container+"&language="+CatalogManager.currentLanguage.ToLower()+"&version="+GameOptions.buildVersion+"&platform="+platform);    
		yield return www;
		if ( StringExt.IsNullOrEmpty(www.error) )
			myNewsFader.changeLabeltext(www.text);
		else
			myNewsFader.changeLabeltext(CatalogManager.Self[fallbackCatalogId]);
	}
}
