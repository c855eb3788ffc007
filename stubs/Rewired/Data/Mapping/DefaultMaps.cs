// Stands in for Rewired's editor asset (the Rewired Input Manager's data): the actions the game's scripts name, and the
// default keyboard, mouse and joystick (a plain gamepad) bindings of every player.
using System;
using UnityEngine;

namespace Rewired.Data.Mapping
{
	internal static class DefaultMaps
	{
		// An action's id is its place in this list.
		internal static readonly string[] actions =
		{
			"Move Horizontal", "Move Vertical", "Aim Horizontal", "Aim Vertical", "Strike", "Throw", "Pickup", "Eat",
			"Drop Item", "Equip Item", "Special Ability", "Panic", "Swap Item Left", "Swap Item Right", "Open Interface",
			"Open Inventory", "Open Map", "Open Beliefs", "Open Journal", "Open Menu", "Start", "Confirm", "Cancel", "Skip",
			"Menu Horizontal", "Menu Vertical", "Menu Pages Left", "Menu Pages Right", "Menu Interfaces Left",
			"Menu Interfaces Right", "Menu Auxiliary"
		};

		// The first twelve are the keys the controls menu resets to (ControlsMenuGuiRewired.resetKeyboardLayout).
		internal static readonly (string action, Pole pole, KeyCode key)[] keyboard =
		{
			("Move Vertical", Pole.Positive, KeyCode.W),
			("Move Vertical", Pole.Negative, KeyCode.S),
			("Move Horizontal", Pole.Positive, KeyCode.D),
			("Move Horizontal", Pole.Negative, KeyCode.A),
			("Special Ability", Pole.Positive, KeyCode.Space),
			("Open Inventory", Pole.Positive, KeyCode.I),
			("Open Map", Pole.Positive, KeyCode.M),
			("Open Beliefs", Pole.Positive, KeyCode.B),
			("Open Journal", Pole.Positive, KeyCode.J),
			("Panic", Pole.Positive, KeyCode.P),
			("Swap Item Left", Pole.Positive, KeyCode.Q),
			("Swap Item Right", Pole.Positive, KeyCode.E),
			("Pickup", Pole.Positive, KeyCode.F),
			("Eat", Pole.Positive, KeyCode.F),
			("Drop Item", Pole.Positive, KeyCode.G),
			("Equip Item", Pole.Positive, KeyCode.Return),
			("Open Menu", Pole.Positive, KeyCode.Escape),
			("Confirm", Pole.Positive, KeyCode.Return),
			("Cancel", Pole.Positive, KeyCode.Backspace),
			("Skip", Pole.Positive, KeyCode.Return),
			("Menu Horizontal", Pole.Positive, KeyCode.RightArrow),
			("Menu Horizontal", Pole.Negative, KeyCode.LeftArrow),
			("Menu Horizontal", Pole.Positive, KeyCode.D),
			("Menu Horizontal", Pole.Negative, KeyCode.A),
			("Menu Vertical", Pole.Positive, KeyCode.UpArrow),
			("Menu Vertical", Pole.Negative, KeyCode.DownArrow),
			("Menu Vertical", Pole.Positive, KeyCode.W),
			("Menu Vertical", Pole.Negative, KeyCode.S),
			("Menu Pages Left", Pole.Positive, KeyCode.Q),
			("Menu Pages Right", Pole.Positive, KeyCode.E),
			("Menu Auxiliary", Pole.Positive, KeyCode.Tab)
		};

		// In the inventory a click equips (left) or drops (right) the item clicked (SCMGuiGameUnit.OnClick).
		internal static readonly (string action, Pole pole, KeyCode key)[] mouse =
		{
			("Strike", Pole.Positive, KeyCode.Mouse0),
			("Throw", Pole.Positive, KeyCode.Mouse1),
			("Equip Item", Pole.Positive, KeyCode.Mouse0),
			("Drop Item", Pole.Positive, KeyCode.Mouse1)
		};

		// A gamepad's: (action, pole, button, axis); buttons 0 A, 1 B, 2 X, 3 Y, 4/5 shoulders, 6 Back, 7 Start; axes 0/1
		// the left stick (x right, y up), 3/4 the right stick. In a level Back opens the player interfaces (the world map
		// reads it as Menu Auxiliary), where A equips the marked item.
		internal static readonly (string action, Pole pole, int button, int axis)[] joystick =
		{
			("Confirm", Pole.Positive, 0, -1),
			("Skip", Pole.Positive, 0, -1),
			("Cancel", Pole.Positive, 1, -1),
			("Pickup", Pole.Positive, 2, -1),
			("Eat", Pole.Positive, 2, -1),
			("Special Ability", Pole.Positive, 3, -1),
			("Throw", Pole.Positive, 4, -1),
			("Menu Pages Left", Pole.Positive, 4, -1),
			("Strike", Pole.Positive, 5, -1),
			("Menu Pages Right", Pole.Positive, 5, -1),
			("Menu Auxiliary", Pole.Positive, 6, -1),
			("Open Interface", Pole.Positive, 6, -1),
			("Equip Item", Pole.Positive, 0, -1),
			("Start", Pole.Positive, 7, -1),
			("Open Menu", Pole.Positive, 7, -1),
			("Move Horizontal", Pole.Positive, -1, 0),
			("Menu Horizontal", Pole.Positive, -1, 0),
			("Move Vertical", Pole.Positive, -1, 1),
			("Menu Vertical", Pole.Positive, -1, 1),
			("Aim Horizontal", Pole.Positive, -1, 3),
			("Aim Vertical", Pole.Positive, -1, 4)
		};

		internal static int actionId(string name)
		{
			return Array.IndexOf(actions, name);
		}
	}
}
