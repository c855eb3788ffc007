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
		/// <summary>
		/// The help command prints this as it stands. Keys go through ParseKey, so any KeyCode name
		/// works, not only the ones listed here.
		/// </summary>
		public const string Help =
			"press KEY        the key down for one frame, up the next (Return, UpArrow, Escape, A, Mouse0, ...)\n" +
			"hold KEY         the key stays down until release\n" +
			"release KEY      lets a held key go\n" +
			"type TEXT        types the text into the selected input, else as the keyboard's typed text\n" +
			"joystick         plugs in a gamepad: its buttons are keys Joystick1Button0 (A), 1 (B), ... 7 (Start)\n" +
			"axis NAME VALUE  holds a gamepad axis (Joystick1Axis0 left stick x, Axis1 y; -1..1) until set again\n" +
			"click LABEL      clicks the visible button with that label (NGUI, the front one; else an IMGUI control with that\n" +
			"                 text); `click < LABEL` / `click LABEL >` click its left / right arrow (ButtonL, ButtonR)\n" +
			"click X Y        moves the mouse to that point of the screen (from the top left, as `screen` shows) and clicks\n" +
			"mouse X Y        moves the mouse to that point (a keyboard player aims with it; between hold Mouse0 and\n" +
			"                 release Mouse0: a drag)\n" +
			"frames N         runs N frames (60 a second)\n" +
			"screen           prints what the screen shows\n" +
			"quit             ends the program\n" +
			"help             this list";

		/// <summary>
		/// Short names tried before the KeyCode names, ignoring case: "Esc" and "ESC" both give
		/// Escape.
		/// </summary>
		static readonly Dictionary<string, KeyCode> aliases = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
		{
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "enter", KeyCode.Return }, { "esc", KeyCode.Escape }
		};

		public static KeyCode ParseKey(string name)
		{
			KeyCode key;
			// The alias is tried first, then the enum name ignoring case, so "return" gives
			// Return. Enum.TryParse also accepts a plain number as that enum value.
			if (aliases.TryGetValue(name, out key) || Enum.TryParse(name, true, out key))
			{
				return key;
			}
			// Run catches this and prints the message, so an unknown key ends only that one
			// command.
			throw new ArgumentException("no key " + name);
		}

		// Runs one command line; its output goes to the writer. False once the program should end.
		public static bool Run(string line, System.IO.TextWriter output)
		{
			// Splits into at most two parts, the command word and the rest, so "type hello world"
			// keeps "hello world" as one argument with its inner space.
			string[] words = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and # lines, such as notes in a piped script, run no frame and keep the
			// program going.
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
						// Takes two frames: one with the key down, so the game sees the press, and
						// one with it up, so it sees the release.
						KeyCode pressed = ParseKey(arg);
						Input.SetKey(pressed, true);
						UnityEngine.Host.RunFrame();
						Input.SetKey(pressed, false);
						UnityEngine.Host.RunFrame();
						break;
					case "hold":
						// One frame lets the game see the key go down; the key then stays down
						// through later frames until release.
						Input.SetKey(ParseKey(arg), true);
						UnityEngine.Host.RunFrame();
						break;
					case "release":
						Input.SetKey(ParseKey(arg), false);
						UnityEngine.Host.RunFrame();
						break;
					case "type":
						// A selected NGUI input gets the text through UICamera.Type; otherwise
						// Input receives it as the keyboard's typed text.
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
						Vector2 point;
						// "< Operators" gives ButtonL and "Operators >" gives ButtonR; the label
						// searched is the text with those marks trimmed, here "Operators".
						string arrow = arg.StartsWith("< ") ? "ButtonL" : arg.EndsWith(" >") ? "ButtonR" : null;
						GameObject button = FindButton(arrow == null ? arg : arg.Trim('<', '>', ' '));
						// A button without that arrow child leaves no button, so the line falls
						// through to the point and IMGUI tries, which use the whole argument.
						if (button != null && arrow != null)
						{
							Transform side = button.transform.Find(arrow);
							button = side != null ? side.gameObject : null;
						}
						if (button != null)
						{
							UICamera.Click(button);
							UnityEngine.Host.RunFrame();
						}
						else if (ParsePoint(arg, out point) || FindGUIControl(arg, out point))
						{
							ClickAt(point);
						}
						else
						{
							output.WriteLine("no visible button \"" + arg + "\"");
						}
						break;
					case "mouse":
						if (!ParsePoint(arg, out point))
						{
							throw new ArgumentException("mouse X Y");
						}
						MoveMouse(point);
						break;
					case "joystick":
						Rewired.Joystick joystick = Rewired.ReInput.controllers.AttachJoystick();
						output.WriteLine("joystick " + (joystick.id + 1) + " attached");
						UnityEngine.Host.RunFrame();
						break;
					case "axis":
						string[] axis = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						// "Joystick1Axis0 0.5" gives controller index 0, axis 0 and value 0.5. A
						// missing value, or a name that fails the match, leaves no pad.
						System.Text.RegularExpressions.Match name = System.Text.RegularExpressions.Regex.Match(axis.Length == 2 ? axis[0] : "", "^Joystick([0-9]+)Axis([0-5])$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
						Rewired.Joystick pad = name.Success ? (Rewired.Joystick)Rewired.ReInput.controllers.GetController(Rewired.ControllerType.Joystick, int.Parse(name.Groups[1].Value) - 1) : null;
						if (pad == null)
						{
							throw new ArgumentException("axis JoystickNAxisA VALUE, of an attached joystick");
						}
						// A bad value makes float.Parse throw a FormatException, which is printed
						// below like the other errors.
						pad.SetAxis(int.Parse(name.Groups[2].Value), float.Parse(axis[1], CultureInfo.InvariantCulture));
						UnityEngine.Host.RunFrame();
						break;
					case "frames":
					case "wait":
						// With no argument this runs one frame; `wait` is the same command.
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

		static bool ParsePoint(string arg, out Vector2 point)
		{
			// Accepts "640 360" or "640,360". A third number or a word fails, though point still
			// holds whatever did parse.
			string[] xy = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			float x = 0f, y = 0f;
			bool ok = xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
			point = new Vector2(x, y);
			return ok;
		}

		// The middle of the front IMGUI control of the last frame with that text; its window comes to the front.
		static bool FindGUIControl(string text, out Vector2 point)
		{
			List<GUIControl> found = GUIPass.Find(text);
			point = found.Count > 0 ? found[0].rect.center : Vector2.zero;
			// Only a control inside a window brings that window forward.
			if (found.Count > 0 && found[0].window != GUIPass.NoWindow)
			{
				GUIPass.BringToFront(found[0].window);
			}
			return found.Count > 0;
		}

		static void MoveMouse(Vector2 point)
		{
			// The commands count y from the top and Input counts it from the bottom: on a screen
			// 720 high, y 100 becomes 620.
			Input.SetMousePosition(new Vector3(point.x, UnityEngine.Screen.height - point.y, 0f));
			UnityEngine.Host.RunFrame();
		}

		// The mouse goes there, then its left button down for one frame, up the next; one more frame shows the result.
		public static void ClickAt(Vector2 point)
		{
			// Four frames in all: the move, the button down, the release and one more.
			MoveMouse(point);
			Input.SetKey(KeyCode.Mouse0, true);
			UnityEngine.Host.RunFrame();
			Input.SetKey(KeyCode.Mouse0, false);
			UnityEngine.Host.RunFrames(2);
		}

		// The last one drawn when two show the same label: a box drawn over a menu is in front of it.
		public static GameObject FindButton(string label)
		{
			GameObject found = null;
			// Label text is compared trimmed and ignoring case, and a label under no UIButton is
			// skipped. Returns null when nothing matches.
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
