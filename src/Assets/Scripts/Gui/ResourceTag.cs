/*
 * Keeps a static map from a game unit name to its tags, which are parsed from a comma-separated
 * string. The first registration for a name wins, and a lookup of a name that was never registered
 * returns null.
 */
using UnityEngine;
using System.Collections.Generic;


public class ResourceTag : MonoBehaviour {
	private static Dictionary<string, List<string>> gameUnitOnlyTags = new Dictionary<string, List<string>>();

	public List<string> tags;

	public static List<string> getGuTags(string gameUnitName) {
		if(gameUnitOnlyTags.ContainsKey(gameUnitName)) {
			return gameUnitOnlyTags[gameUnitName];;
		}
		return null;
	}

	public static void registerGameUnitTags(string gameUnitName, string tags) {
		if(gameUnitOnlyTags.ContainsKey(gameUnitName)) {
			return;
		}

		// StringSplitOptions.None keeps empty entries, so "a,,b" yields three tags, the middle one
		// empty.
		List<string> tagList = new List<string>(tags.Split(new string[]{","},System.StringSplitOptions.None));

		gameUnitOnlyTags.Add(gameUnitName, tagList);
	}
}
