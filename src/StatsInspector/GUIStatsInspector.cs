/*
 * Draws an immediate-mode window that edits a unit's AI file, its override flag and its RPG stat
 * groups. OnGui is called for every GUI event and redraws the whole window each time. Edits are
 * written straight into the target's stats, which are recalculated on every pass. Two dictionaries
 * keyed by group name keep the text of each group's "new stat" fields between passes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIStatsInspector {
	public Rect windowRect;
	int width = 250;
	int height = 350;
	string addGroupName = string.Empty;
	Dictionary<string, string> addStatName = new Dictionary<string, string>();
	Dictionary<string, string> addStatValue = new Dictionary<string, string>();
	GameUnit target;
	float slider;
	string mouseOver;

	public GUIStatsInspector(GameUnit _target) {
		target = _target;
		foreach(var p in target.rpgUnit.objectStats.statGroups) {
			addStatName.Add(p.Key, string.Empty);
			addStatValue.Add(p.Key, string.Empty);
		}
		if(windowRect.width == 0) {
			// Places the window 10 pixels from the camera's right and top edges.
			windowRect = new Rect(Camera.main.pixelWidth - width - 10, 10, width, height);
		}
	}

	public string MouseHover() {
		return mouseOver;
	}

	public void OnGui() {
		windowRect = GUI.Window(0, windowRect, DoWindow, new GUIContent("Object stats" , "Object stats"));
	}

	void DoWindow(int windowID) {
		//Drag
		GUI.DragWindow (new Rect (0, 0, 10000, 20));
		//Taskbar
		GUI.Box(new Rect(5, 20, width - 20, 20), string.Empty);
		GUI.Label(new Rect(35, 22, width - 30, 20), target.connector.aiFileName);
		if(GUI.Button(new Rect(5, 20, 25, 20), "AI")) {
			EvilFileBrowser.Open(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath + "/",
				EvilFileBrowserMode.newFile,
				file => {
					// Stores the AI path relative to the AI folder by removing the folder prefix
					// from the chosen file.
					target.setLogic(file.Replace(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath + "/", string.Empty), true);
					target.connector._loadAI();
					if(EditorGui.Self != null) {
						if(EditorGui.Self.aiEditors.ContainsKey(target.connector)) {
							EditorGui.Self.aiEditors.Remove(target.connector);
						}
						if(!EditorGui.Self.playMode()) {
							target.connector.logicGraph.pause();
						}
						EditorGui.Self.selectGameObject(target.gameObject, true);
					}
					target.overrideDefaultAi = true;
				}, string.Empty, string.Empty);
		}
		GUI.Label(new Rect(35, 40, width - 30, 20), "Override default AI");
		bool overrideDefaultAi = GUI.Toggle(new Rect(5, 40, width - 30, 20), target.overrideDefaultAi, string.Empty);
		if(overrideDefaultAi != target.overrideDefaultAi) {
			target.overrideDefaultAi = overrideDefaultAi;
		}
		//Stats
		int totalHeight = height - 20 - 30 - 30 - 25;
		GUI.BeginGroup(new Rect(5, 75, width - 10, totalHeight));
		int i = 0;
		foreach(var p in target.rpgUnit.objectStats.statGroups) {
			//Button to remove
			if(GUI.Button(new Rect(0, i * 20 + 2 - slider * 20, 19, 19), "x")) {
				addStatName.Remove(p.Key);
				addStatValue.Remove(p.Key);
				target.rpgUnit.objectStats.statGroups.Remove(p.Key);
				// Returning right after changing the collection stops the foreach before it
				// advances past the change; the window is drawn again on the next event.
				return;
			}
			GUI.Label(new Rect(22, i * 20 - slider * 20, 200, 20), p.Key);
			i++;
			foreach(var q in p.Value.stats) {
				// The Generics group's ID stat is hidden, so it cannot be edited or removed here.
				if(q.Key == "ID" && p.Key == "Generics") {
					continue;
				}
				//Button to remove
				if(GUI.Button(new Rect(20, i * 20 + 2 - slider * 20, 16, 16), "-"))
				{
					p.Value.destroyStat(q.Key);
					return;
				}
				GUI.Label(new Rect(40, i * 20 - slider * 20, 200, 20), q.Key);
				string s = string.Empty;
				if(q.Value.asString != null)
				{
					s = q.Value.asString;
				}
				else {
					s = q.Value.asFloat.ToString();
				}
				if(q.Value.overwriteDefault == false)
				{
					// Gray marks a value that still uses its default; the color is reset to white
					// after the field is drawn.
					GUI.color = Color.gray;
				}
				s = GUI.TextField(new Rect(92, i * 20 - slider * 20, 135, 20), s);
				float f = 0.0f;
				// Text that parses as a float is stored as a float and its string form is cleared.
				// Other text is stored as a string. Either way overwriteDefault is set only when
				// the value actually changes.
				bool wasFloat = float.TryParse(s, out f);
				if(wasFloat) {
					q.Value.asString = null;
					if(q.Value.asFloat != f) {
						q.Value.asFloat = f;
						q.Value.overwriteDefault = true;
					}
				}
				else if(q.Value.asString != s) {
					q.Value.asString = s;
					q.Value.overwriteDefault = true;
				}
				GUI.color = Color.white;
				i++;
			}
			//Add new stat
			if(GUI.Button(new Rect(20, i * 20 + 1 - slider * 20, 17, 17), "+")) {
				p.Value.createStat(addStatName[p.Key]);
				p.Value[addStatName[p.Key]].asString = addStatValue[p.Key];
				return;
			}
			addStatName[p.Key] = GUI.TextField(new Rect(40, i * 20 - slider * 20, 50, 20), addStatName[p.Key]);
			addStatValue[p.Key] = GUI.TextField(new Rect(92, i * 20 - slider * 20, 135, 20), addStatValue[p.Key]);
			i++;
		}
		GUI.EndGroup();
		// Rows beyond the visible height: 15 rows give 15 − 245/20 (integer 12) = 3, and the
		// result is clamped at 0.
		float maxScroll = (float)i - (totalHeight / 20);
		if(maxScroll < 0) {
			maxScroll = 0;
		}
		slider = GUI.VerticalSlider(new Rect(width - 15, 20, 40, height - 25), slider, 0, maxScroll);
		if(GUI.Button(new Rect(5, height - 25, 75, 20), "Add group")) {
			// Any failure is ignored, including Dictionary.Add with a group name that already
			// exists.
			try {
				target.rpgUnit.objectStats.createGroup(addGroupName);
				addStatName.Add(addGroupName, string.Empty);
				addStatValue.Add(addGroupName, string.Empty);
			} catch {}
		}
		addGroupName = GUI.TextField(new Rect(82, height - 25, 130, 20), addGroupName);
		// Runs on every GUI pass, so derived stats reflect edits right away.
		target.rpgUnit.calculateStats();
		if(Event.current.type == EventType.Repaint) //Mouse over
			mouseOver = GUI.tooltip;
		// Input measures from the bottom left and GUI from the top left, so y is flipped before
		// the hit test.
		Vector2 mp = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		if(windowRect.Contains(mp)) {
			mouseOver = "statsInspector";
		}
	}
}
