/*
 * Provides an editor-only debugging overlay for game units. Pressing Z while EditorGui.Self is
 * null picks the unit under the mouse, or clears the current pick. A right-hand window lists the
 * unit's base or computed stats by group, and ticking a stat pins it. Pinned stats are drawn in a
 * box beside each unit every frame until its red button unpins them all. When the picked object
 * has a TargetingBehaviour, a left-hand window shows its aggro data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DebugGameUnit : MonoBehaviour {

	/// <summary>
	/// debugStat answers whether a stat is pinned and debugStatList groups the same entries per
	/// unit, so both are changed together through addToDebug and removeToDebug.
	/// </summary>
	HashSet<DebugStat> debugStat = new HashSet<DebugStat>();
	
	Dictionary<GameUnit, List<DebugStat>> debugStatList = new Dictionary<GameUnit, List<DebugStat>>();
	private GameUnit gameUnit;
	private TargetingBehaviour tb;

	private int width = 400;
	private int widthAi = 400;

	private Rect windowRect;
	private Rect windowRectAi;
	
	private Vector2 scrollPos = Vector2.zero;

	private bool tabComputedStats = false;

	private void Start() {
		// Outside the editor the component removes itself; Destroy takes effect after this frame,
		// so the rest of Start still runs.
		if (!Application.isEditor) {
			Destroy(gameObject);
		}

		this.windowRect = new Rect(Screen.width - width, 0, width, Screen.height);
		this.windowRectAi = new Rect(0, 0, widthAi, Screen.height);
	}

	private void Update() {
		if (Application.isEditor && EditorGui.Self == null && Input.GetKeyDown(KeyCode.Z)) {
			// Z with a unit already picked only clears it, so switching units takes two presses.
			if (this.gameUnit != null) {
				this.gameUnit = null;
				this.tb = null;

				return;
			}

			GameUnit gu = this.RaycastGameUnit();
			if (gu!=null) {
				this.gameUnit = gu;
			}
		}
	}

	public GameUnit RaycastGameUnit() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		int triggerLayerMask = 1 << GameOptions.triggersLayer;
		int gizmoLayerMask = 1 << GameOptions.gizmoLayer;
		int splinesLayerMask = 1 << GameOptions.splinesLayer;
		int mask = triggerLayerMask | gizmoLayerMask | splinesLayerMask;
		// Trigger, gizmo and spline layers are masked out, so the ray hits the first other
		// collider within 10000 units; tb is set only when the hit root has a GameUnitConnector.
		if (Physics.Raycast(ray, out hit, 10000f, ~mask)) {
			Transform root = SceneManager.Self.GetRootGameObject(hit.collider.transform);
			GameUnitConnector guc = root.GetComponent<GameUnitConnector>();
			if (guc == null) {
				return null;
			}
			this.tb = root.GetComponent<TargetingBehaviour>();
			
			return guc.gameUnit;
			
		}
		return null;
	}
	
	void OnGUI () {
		List<GameUnit> removeDebugGUs = new List<GameUnit>();
		foreach(GameUnit key in debugStatList.Keys) {
			if (debugStatList[key].Count == 0) {
				continue;
			}
			if (key.connector == null) {
				continue;
			}
			Vector3 screenPos = Camera.main.WorldToScreenPoint(key.connector.transform.position);
			// Screen positions count from the bottom while GUI counts from the top, hence
			// Screen.height minus y. The box is 25 pixels per pinned stat, so three stats make it
			// 75 pixels high, with the 15-pixel close button just above it.
			Rect rect = new Rect(screenPos.x, Screen.height - screenPos.y, 250, debugStatList[key].Count * 25);
			GUI.backgroundColor = Color.red;
			if (GUI.Button(new Rect(screenPos.x, Screen.height - screenPos.y - 15, 15, 15), string.Empty)) {
				removeDebugGUs.Add(key);
			}
			GUI.backgroundColor = Color.white;
			GUI.Box(rect, string.Empty);
			GUILayout.BeginArea(rect);
			GUILayout.BeginVertical();
			foreach(DebugStat bug in debugStatList[key]) {
				StatsContainer sc = bug.gu.rpgUnit.objectStats;
				if (bug.computed) {
					GUI.color = Color.cyan;
					sc = bug.gu.rpgUnit.computedStats;
				}
				GUILayout.BeginHorizontal();
				// The indexers create missing groups and stats, so a pinned stat always yields a
				// value, which is zero when absent.
				Stat selectedStat = sc[bug.@group][bug.@stat];
				string vals = selectedStat.asString;
				if (string.IsNullOrEmpty(selectedStat.asString)) {
					vals = selectedStat.asFloat.ToString();
				}
				GUILayout.Space(3);
				GUILayout.Label(bug.@group+"."+bug.@stat, GUILayout.MaxHeight(25));
				GUILayout.FlexibleSpace();
				GUILayout.Label(vals);
				GUILayout.Space(3);
				GUILayout.EndHorizontal();
				GUI.color = Color.white;
			}
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		// Unpinning waits until drawing ends so no list shrinks while it is being walked. Removing
		// index 0 repeatedly empties the unit's list, and the empty entry is then skipped.
		foreach(GameUnit key in removeDebugGUs) {
			while(debugStatList[key].Count>0) {
				removeToDebug(debugStatList[key][0]);
			}
		}


		// Clearing gameUnit, including through the X button, hides both windows.
		if (this.gameUnit == null) {
			return;
		}

		this.windowRect = GUI.Window(669, this.windowRect, this.DoWindow, string.Empty);

		if (this.tb!=null) {
			this.windowRectAi = GUI.Window(666, this.windowRectAi, this.DoWindowAi, string.Empty);
		}
	}

	void DoWindow (int windowID) {

		StatsContainer container = null;

		if (!tabComputedStats) {
			container = this.gameUnit.rpgUnit.objectStats;
		} else {
			container = this.gameUnit.rpgUnit.computedStats;
		}
		
		GUILayout.BeginVertical();
		string buttonText = "base stats";
		if (this.tabComputedStats) {
			buttonText = "computed stats";
		}
		
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(buttonText)) {
			this.tabComputedStats = !tabComputedStats;
		}
		
		if (GUILayout.Button("X", GUILayout.Width(30))) {
			this.gameUnit = null;
		}
		GUILayout.EndHorizontal();
		// Only the top 20-pixel strip drags the window.
		GUI.DragWindow(new Rect(0, 0, 10000, 20));

		scrollPos = GUILayout.BeginScrollView(scrollPos);
		
		foreach(string groupID in container.statGroups.Keys) {
			GUILayout.Label(groupID);
			foreach(string statID in container[groupID].stats.Keys) {
				
				Stat selectedStat = container[groupID][statID];
				string vals = selectedStat.asString;
				if (string.IsNullOrEmpty(selectedStat.asString)) {
					vals = selectedStat.asFloat.ToString();
				}
				
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
				
				bool selected = false;
				// DebugStat is a struct compared field by field, so this new instance finds a
				// stored pin with the same unit, group, stat and tab; only a change in the toggle
				// adds or removes it.
				DebugStat ds = new DebugStat(this.gameUnit, groupID, statID, this.tabComputedStats);
				if (debugStat.Contains(ds)) {
					selected = true;
				}
				
				if (GUILayout.Toggle(selected, statID)) {
					if (!selected) {
						this.addToDebug(ds);
					}
				} else {
					if (selected) {
						this.removeToDebug(ds);
					}
				}
				
				GUILayout.FlexibleSpace();
				GUILayout.Label(vals);
				GUILayout.EndHorizontal();
				
				
			}
		}
		
		GUILayout.EndScrollView();
		GUILayout.EndVertical();

	}

	void DoWindowAi (int windowID) {
		GUILayout.BeginVertical();

		this.lab("Aggro range,^2:", this.tb.activationRange2.ToString());
		this.lab("Aggro reset time:", this.tb.aggroResetTime.ToString());
		this.lab("Target:", this.tb.pointedTarget==null ? "none" : this.tb.pointedTarget.connector.gameUnit.gameUnitID);
		this.lab("Target Pos: ", this.tb.npcController.target._targetPosition.ToString());
		this.lab("Target Offset: ", this.tb.npcController.target._direction.ToString());

		// Only entries whose character controller exists and is not dead are listed.
		foreach (var a in tb.aggroList) {
			if (a.characterController != null && !a.characterController.isDead()) {
				GUILayout.Space(20f);
				GUILayout.Label(a.characterController.connector.gameUnit.gameUnitID);
				lab("Aggro for GU: ", a.aggroAmount.ToString());
			}
		}

		GUILayout.EndVertical();
	}

	void lab(string text, string val) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(text);
		GUILayout.Space(20);
		GUILayout.FlexibleSpace();
		GUILayout.Label(val);
		GUILayout.EndHorizontal();
	}

	void addToDebug(DebugStat ds) {
		this.debugStat.Add(ds);
		if (!this.debugStatList.ContainsKey(ds.gu)) {
			this.debugStatList.Add(ds.gu, new List<DebugStat>());
		}
		this.debugStatList[ds.gu].Add(ds);
		
		// Sorting by the text "group.stat:computed" puts "combat.hp:False" before
		// "combat.hp:True", so a stat's base and computed pins sit together.
		this.debugStatList[ds.gu].Sort(delegate(DebugStat p1, DebugStat p2) { return (p1.group+"."+p1.stat+":"+p1.computed.ToString()).CompareTo(p2.group+"."+p2.stat+":"+p2.computed.ToString()); });
	}
	
	/// <summary>
	/// Expects ds to have been added first; the unit's list stays in the dictionary even when
	/// empty.
	/// </summary>
	void removeToDebug(DebugStat ds) {
		this.debugStat.Remove(ds);
		this.debugStatList[ds.gu].Remove(ds);
	}

	struct DebugStat {

		public GameUnit gu;
		public string group;
		public string stat;
		public bool computed;

		public DebugStat (GameUnit _gu, string _group, string _stat, bool _computed) {
			this.gu = _gu;
			this.group = _group;
			this.stat = _stat;
			this.computed = _computed;
		}
	}
}
