// Stands in for Rewired (Rewired.ControllerType, Rewired.Pole, Rewired.ModifierKeyFlags): the enums the game names.
using System;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Mouse,
		Joystick,
		Custom
	}

	// Which way a bound element pushes its action: up/right (or a plain button) or down/left.
	public enum Pole
	{
		Positive,
		Negative
	}

	// The game binds single keys only.
	[Flags]
	public enum ModifierKeyFlags
	{
		None = 0
	}
}
