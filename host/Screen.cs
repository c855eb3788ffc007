// The renderer's plain stand-in: nothing is drawn, so the screen is what a player would read: the game state's
// name, then the text of the visible NGUI labels in scene order, buttons in brackets, the selected one marked `>`,
// then the IMGUI controls of the last frame (GUIText).
// The game's log is the console's lines: NewLogLines hands on those written since it was last asked.
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameHost
{
	public static class Screen
	{
		// The name under which the current state was registered.
		public static string StateName()
		{
			EvilGameManager manager = EvilGameManager.Self;
			if (manager == null || manager.gameStates == null)
			{
				return "(booting)";
			}
			object current = typeof(StateManager).GetField("currentState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager.gameStates);
			IDictionary<string, State> states = (IDictionary<string, State>)typeof(StateManager).GetField("registeredStates", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager.gameStates);
			foreach (KeyValuePair<string, State> entry in states)
			{
				if (entry.Value == current)
				{
					return entry.Key;
				}
			}
			return "(none)";
		}

		// A widget is seen when it and the widgets above it are active, enabled, in view and not transparent.
		public static bool Visible(UIWidget widget)
		{
			if (widget == null || !widget.enabled || !widget.gameObject.activeInHierarchy)
			{
				return false;
			}
			// a panel moved a whole screen away from the GUI's origin is out of view (the console, closed); the GUI is
			// laid out on a 1280x720 screen that NGUI's root scales to the window, whatever resolution the player picks
			UIPanel panel = widget.GetComponentInParent<UIPanel>();
			if (panel != null && (Mathf.Abs(panel.transform.position.x) >= 1280 || Mathf.Abs(panel.transform.position.y) >= 720))
			{
				return false;
			}
			float alpha = 1f;
			foreach (UIWidget w in widget.GetComponentsInParent<UIWidget>())
			{
				alpha *= w.alpha;
			}
			return alpha > 0.01f;
		}

		public static List<UILabel> VisibleLabels()
		{
			List<UILabel> seen = new List<UILabel>();
			foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			{
				if (Visible(label) && !string.IsNullOrEmpty(label.text) && label.text.Trim().Length > 0)
				{
					seen.Add(label);
				}
			}
			return seen;
		}

		// The object that takes a click on the label: its nearest button.
		public static GameObject ButtonOf(UILabel label)
		{
			UIButton button = label.GetComponentInParent<UIButton>();
			return button != null ? button.gameObject : null;
		}

		static string lastLogLine;

		public static IEnumerable<string> NewLogLines()
		{
			List<string> lines = (List<string>)typeof(Console).GetField("lines", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			int start = lines.FindLastIndex(l => ReferenceEquals(l, lastLogLine)) + 1;
			List<string> added = lines.GetRange(start, lines.Count - start);
			if (lines.Count > 0)
			{
				lastLogLine = lines[lines.Count - 1];
			}
			return added;
		}

		// The IMGUI controls of the last frame in reading order, a line for each row: `-- Title` starts a window, buttons in [brackets],
		// toggles [x] or [ ], text fields in {braces}; `>` marks a chosen toolbar cell or the field holding the
		// keyboard; a text field or a control without text (which shows its picture or tooltip) shows the point to
		// click, `@X,Y`.
		public static string GUIText()
		{
			StringBuilder text = new StringBuilder();
			List<GUIControl> windows = GUIPass.shown.FindAll(c => c.kind == "window");
			windows.Insert(0, new GUIControl { window = GUIPass.NoWindow });
			List<GUIControl> inReadingOrder = new List<GUIControl>(GUIPass.shown);
			inReadingOrder.Sort((a, b) => a.rect.y != b.rect.y ? a.rect.y.CompareTo(b.rect.y) : a.rect.x.CompareTo(b.rect.x));
			foreach (GUIControl w in windows)
			{
				if (w.kind == "window")
				{
					text.Append("-- ").Append(w.text.Trim().Length > 0 ? w.text.Trim() : "window").Append('\n');
				}
				GUIControl last = null;
				foreach (GUIControl c in inReadingOrder)
				{
					string label = c.text.Trim().Replace("\n", " ");
					if (c.kind == "window" || c.window != (w.kind == "window" ? w.window : GUIPass.NoWindow) || label.Length == 0 && c.kind == "label" && c.image == null)
					{
						continue;
					}
					string at = "@" + Mathf.RoundToInt(c.rect.center.x) + "," + Mathf.RoundToInt(c.rect.center.y);
					if (label.Length == 0 || c.kind == "field")
					{
						label = ((label.Length > 0 ? label : c.image ?? c.tip).Trim() + " " + at).TrimStart();
					}
					string shown = c.kind == "button" ? "[" + label + "]" : c.kind == "toggle" ? (c.on ? "[x] " : "[ ] ") + label : c.kind == "field" ? "{" + label + "}" : label;
					bool sameRow = last != null && Mathf.Abs(last.rect.y - c.rect.y) < 1f;
					text.Append(sameRow ? "  " : last != null ? "\n  " : "  ").Append(c.on && c.kind != "toggle" ? "> " : "").Append(shown);
					last = c;
				}
				if (last != null)
				{
					text.Append('\n');
				}
			}
			return text.ToString();
		}

		public static string Render()
		{
			StringBuilder text = new StringBuilder();
			text.Append("== ").Append(StateName()).Append('\n');
			foreach (UILabel label in VisibleLabels())
			{
				GameObject button = ButtonOf(label);
				Transform selector = button != null ? button.transform.Find("SELECTOR") : null;
				UIWidget shown = selector != null ? selector.GetComponent<UIWidget>() : null;
				string mark = shown != null && shown.enabled && selector.gameObject.activeInHierarchy ? "> " : "  ";
				string line = label.text.Trim().Replace("\n", "\n    ");
				line = button != null ? "[" + line + "]" : line;
				// a value with arrows either side (SimpleGameMenu's Operators button)
				line = button != null && button.transform.Find("ButtonL") != null ? "< " + line + " >" : line;
				text.Append(mark).Append(line).Append('\n');
			}
			// where the players stand in a level, which the hud does not show
			foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self != null && BelsalorGameplay.isPlayingLevel ? GamePlayManager.Self.playingPlayers : new List<GamePlayManager.PlayerEntity>())
			{
				if (player.playerController != null)
				{
					Vector3 p = player.playerController.transform.position;
					text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "  P{0} at {1:0.0} {2:0.0} {3:0.0}\n", player.playerController.playerNumber + 1, p.x, p.y, p.z);
				}
			}
			// a network game's units (a client builds those its server sends, and shows no player of its own)
			foreach (GameUnit unit in NetworkGame.mode != NetworkGame.Mode.none && SceneManager.Self != null ? SceneManager.Self.gameUnits : new List<GameUnit>())
			{
				Vector3 p = unit.gameObject.transform.position;
				text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "  unit {0} at {1:0.0} {2:0.0} {3:0.0}\n", unit.gameUnitID, p.x, p.y, p.z);
			}
			return text.Append(GUIText()).ToString();
		}
	}
}
