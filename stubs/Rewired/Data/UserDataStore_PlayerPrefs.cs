// Stands in for Rewired's Rewired.Data.UserDataStore_PlayerPrefs: real: saves every player's keyboard and mouse
// bindings to PlayerPrefs and loads them back.
using System;
using System.Linq;
using UnityEngine;

namespace Rewired.Data
{
	/// <summary>
	/// Each map's bindings go under a key built from player id, controller type, category and
	/// layout; Load rebuilds only maps whose key exists.
	/// </summary>
	public class UserDataStore_PlayerPrefs
	{
		// One entry per map, its bindings written "actionId,Pole,KeyCode;...".
		public void Save()
		{
			foreach (Player player in ReInput.players.AllPlayers)
			{
				foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
				{
					PlayerPrefs.SetString(key(player, map), string.Join(";", map.AllMaps.Select(e => e.actionId + "," + e.axisContribution + "," + e.keyCode)));
				}
			}
			PlayerPrefs.Save();
		}

		public void Load()
		{
			foreach (Player player in ReInput.players.AllPlayers)
			{
				foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
				{
					if (!PlayerPrefs.HasKey(key(player, map)))
					{
						continue;
					}
					map.ClearElementMaps();
					foreach (string binding in PlayerPrefs.GetString(key(player, map)).Split(';', StringSplitOptions.RemoveEmptyEntries))
					{
						string[] parts = binding.Split(',');
						map.ReplaceOrCreateElementMap(new ElementAssignment(Enum.Parse<KeyCode>(parts[2]), ModifierKeyFlags.None, int.Parse(parts[0]), Enum.Parse<Pole>(parts[1])));
					}
				}
			}
		}

		private static string key(Player player, ControllerMap map)
		{
			return "RewiredMap_" + player.id + "_" + map.controllerType + "_" + map.category + "_" + map.layout;
		}
	}
}
