// The start's input: one command a line, typed or piped from a file, run between frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameHost
{
	public static class Commands
	{
		public const string Help =
			"press KEY        the key down for one frame, up the next (Return, UpArrow, Escape, A, Mouse0, ...)\n" +
			"hold KEY         the key stays down until release\n" +
			"release KEY      lets a held key go\n" +
			"type TEXT        types the text into the selected input, else as the keyboard's typed text\n" +
			"joystick         plugs in a gamepad: its buttons are keys Joystick1Button0 (A), 1 (B), ... 7 (Start)\n" +
			"axis NAME VALUE  holds a gamepad axis (Joystick1Axis0 left stick x, Axis1 y; -1..1) until set again\n" +
			"click LABEL      clicks the visible button with that label (the front one); `click < LABEL` and\n" +
			"                 `click LABEL >` click its left and right arrows (ButtonL, ButtonR), as the mouse does\n" +
			"mouse X Y        moves the mouse to the screen point (pixels from the bottom left; a player aims with it)\n" +
			"frames N         runs N frames (60 a second)\n" +
			"screen           prints what the screen shows\n" +
			"quit             ends the program\n" +
			"help             this list";

		static readonly Dictionary<string, KeyCode> aliases = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
		{
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "enter", KeyCode.Return }, { "esc", KeyCode.Escape }
		};

		public static KeyCode ParseKey(string name)
		{
			KeyCode key;
			if (aliases.TryGetValue(name, out key) || Enum.TryParse(name, true, out key))
			{
				return key;
			}
			throw new ArgumentException("no key " + name);
		}

		// Runs one command line; its output goes to the writer. False once the program should end.
		public static bool Run(string line, System.IO.TextWriter output)
		{
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return true;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0].ToLowerInvariant())
				{
					case "press":
						KeyCode pressed = ParseKey(arg);
						Input.SetKey(pressed, true);
						UnityEngine.Host.RunFrame();
						Input.SetKey(pressed, false);
						UnityEngine.Host.RunFrame();
						break;
					case "hold":
						Input.SetKey(ParseKey(arg), true);
						UnityEngine.Host.RunFrame();
						break;
					case "release":
						Input.SetKey(ParseKey(arg), false);
						UnityEngine.Host.RunFrame();
						break;
					case "type":
						GameObject selected = UICamera.selectedObject;
						if (selected != null && selected.GetComponent<UIInput>() != null)
						{
							UICamera.Type(selected, arg);
						}
						else
						{
							Input.AddInputString(arg);
						}
						UnityEngine.Host.RunFrame();
						break;
					case "click":
						string arrow = arg.StartsWith("< ") ? "ButtonL" : arg.EndsWith(" >") ? "ButtonR" : null;
						GameObject button = FindButton(arrow == null ? arg : arg.Trim('<', '>', ' '));
						if (button != null && arrow != null)
						{
							Transform side = button.transform.Find(arrow);
							button = side != null ? side.gameObject : null;
						}
						if (button == null)
						{
							output.WriteLine("no visible button \"" + arg + "\"");
							break;
						}
						UICamera.Click(button);
						UnityEngine.Host.RunFrame();
						break;
					case "joystick":
						Rewired.Joystick joystick = Rewired.ReInput.controllers.AttachJoystick();
						output.WriteLine("joystick " + (joystick.id + 1) + " attached");
						UnityEngine.Host.RunFrame();
						break;
					case "axis":
						string[] axis = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						System.Text.RegularExpressions.Match name = System.Text.RegularExpressions.Regex.Match(axis.Length == 2 ? axis[0] : "", "^Joystick([0-9]+)Axis([0-5])$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
						Rewired.Joystick pad = name.Success ? (Rewired.Joystick)Rewired.ReInput.controllers.GetController(Rewired.ControllerType.Joystick, int.Parse(name.Groups[1].Value) - 1) : null;
						if (pad == null)
						{
							throw new ArgumentException("axis JoystickNAxisA VALUE, of an attached joystick");
						}
						pad.SetAxis(int.Parse(name.Groups[2].Value), float.Parse(axis[1], CultureInfo.InvariantCulture));
						UnityEngine.Host.RunFrame();
						break;
					case "mouse":
						string[] point = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						if (point.Length != 2)
						{
							throw new ArgumentException("mouse X Y");
						}
						Input.SetMousePosition(new Vector3(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture), 0));
						UnityEngine.Host.RunFrame();
						break;
					case "frames":
					case "wait":
						UnityEngine.Host.RunFrames(arg.Length == 0 ? 1 : int.Parse(arg, CultureInfo.InvariantCulture));
						break;
					case "screen":
						output.Write(Screen.Render());
						break;
					case "quit":
						Application.Quit();
						break;
					case "help":
						output.WriteLine(Help);
						break;
					default:
						output.WriteLine("unknown command \"" + words[0] + "\" (help lists them)");
						break;
				}
			}
			catch (ArgumentException e)
			{
				output.WriteLine(e.Message);
			}
			catch (FormatException e)
			{
				output.WriteLine(e.Message);
			}
			return !Application.quitRequested;
		}

		// The last one drawn when two show the same label: a box drawn over a menu is in front of it.
		public static GameObject FindButton(string label)
		{
			GameObject found = null;
			foreach (UILabel seen in Screen.VisibleLabels())
			{
				GameObject button = Screen.ButtonOf(seen);
				if (button != null && string.Equals(seen.text.Trim(), label, StringComparison.OrdinalIgnoreCase))
				{
					found = button;
				}
			}
			return found;
		}
	}
}
