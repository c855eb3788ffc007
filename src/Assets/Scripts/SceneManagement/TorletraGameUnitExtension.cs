using UnityEngine;

/// <summary>
/// The game's own additions to GameUnit used by the story: the character's name as dialogs print it and its gender,
/// both read from the unit's Generics stats.
/// </summary>
public static class TorletraGameUnitExtension {

	//the catalog name of the unit (Generics/Name), or its id; upperCase for titles
	public static string getStoryName(this GameUnit gu, bool upperCase) {
		string name = gu.checkStat("Generics", "Name") ? CatalogManager.Self[gu["Generics"]["Name"].asString] : gu.gameUnitID;
		return upperCase ? name.ToUpper() : name;
	}

	public static bool isFemale(this GameUnit gu) {
		return gu.checkStat("Generics", "Female") && gu["Generics"]["Female"].asBool;
	}
}
