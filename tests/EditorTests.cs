/*
 * Drives the scene, logic, variables, catalog and room editors through the host's commands, then
 * reads what the last IMGUI frame showed through GUIPass. StartEditor copies StreamingAssets into
 * a temp folder, keeps its path in data, and boots with the data path pointed there, so each
 * test's saves land in the copy and can be read back. The helpers find controls by text, window
 * and position and click their centres, so tests seldom hard-code where a field sits.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The editors, driven as a player drives them from `dotnet run --project host -- --editor`: the host's commands, the
// IMGUI controls of the last frame. The editor writes into a scratch copy of StreamingAssets.
public class EditorTests
{
	/// <summary>
	/// The scratch folder made by StartEditor; Boot reads it, so StartEditor must run before a
	/// test's first Boot.
	/// </summary>
	static string data;

	static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			// Output is thrown away: these tests check game state and the GUI pass, not the
			// commands' replies.
			Commands.Run(command, TextWriter.Null);
		}
	}

	static bool Shows(string text)
	{
		return GUIPass.Find(text).Count > 0;
	}

	static bool ShowsWindow(string title)
	{
		// Titles are compared trimmed, and a title still marked (modified) does not match the bare
		// name.
		return GUIPass.shown.Any(c => c.kind == "window" && c.text.Trim() == title);
	}

	static void ClickAt(Vector2 point)
	{
		// Coordinates are rounded to whole pixels and written with the invariant culture, so the
		// command text does not vary with the machine's locale.
		Run("click " + Mathf.RoundToInt(point.x).ToString(CultureInfo.InvariantCulture) + " " + Mathf.RoundToInt(point.y).ToString(CultureInfo.InvariantCulture));
	}

	// The picture button nearest to a label: the object selector's icon above its name, the scene chooser's preview.
	static void ClickPictureOf(string label)
	{
		// The first label with the text is taken; First throws if none shows, failing the test at
		// this point.
		GUIControl name = GUIPass.Find(label).First(c => c.kind == "label");
		// Only empty-text buttons of the same window count, and the nearest by squared distance
		// between centres wins: for a label centred at (100,200), a button at (100,150) scores
		// 2500 and beats one at (300,200) scoring 40000.
		ClickAt(GUIPass.shown.Where(c => c.kind == "button" && c.text.Trim().Length == 0 && c.window == name.window)
			.OrderBy(c => (c.rect.center - name.rect.center).sqrMagnitude).First().rect.center);
	}

	// A text field of a window, counted from the top left; the click selects its text, so typing replaces it.
	static void TypeInto(string window, int field, string text)
	{
		int id = GUIPass.shown.First(c => c.kind == "window" && c.text.Trim() == window).window;
		// Fields are ordered by row, then left to right within a row, and the index is zero-based,
		// so field 2 is the third.
		ClickAt(GUIPass.shown.Where(c => c.kind == "field" && c.window == id).OrderBy(c => c.rect.y).ThenBy(c => c.rect.x).ElementAt(field).rect.center);
		Run("type " + text);
	}

	static void Boot(bool editor)
	{
		TestBoot.Start(TestBoot.NewDataFolder("editor"), editor);
		// Set after TestBoot.Start and before any frame runs, so the boot and all that follows
		// read and write the scratch copy.
		UnityEngine.Application.dataPath = data;
		// Ten frames, Return past the intro, then 300 frames to reach the main menu.
		Run("frames 10", "press Return", "frames 300");
	}

	// The main menu's EDITOR opens the scene editor.
	static void StartEditor()
	{
		data = Directory.CreateTempSubdirectory("scm-editor-data").FullName;
		// The tests write into this copy of StreamingAssets, whose source folder GameHost.Boot
		// finds.
		CopyFolder(Path.Combine(GameHost.Boot.FindDataFolder(), "StreamingAssets"), Path.Combine(data, "StreamingAssets"));
		// The editor's filename is cleared before the boot, so a name set by an earlier test does
		// not carry over.
		EditorGui.filename = string.Empty;
		Boot(true);
		Run("click EDITOR", "frames 60");
		Assert.Equal("SceneEditor", GameHost.Screen.StateName());
	}

	static void CopyFolder(string from, string to)
	{
		// Depth-first: a folder's files are copied first, then each subfolder under the same name
		// in the target.
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
		{
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		foreach (string folder in Directory.GetDirectories(from))
		{
			CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
		}
	}

	static void NewScene(string mode, string name)
	{
		Run("click " + mode, "click Create new");
		// Only the Scenes mode has the extra void choice after Create new; Prefabs goes straight
		// to typing the name.
		if (mode == "Scenes")
		{
			Run("click void");
		}
		Run("type " + name, "click OK", "frames 10");
	}

	// The camera up in the air, a floor tile on the grid ahead, a placeholder on the floor where the mouse points.
	static GameUnit PlaceUnitOnAFloor()
	{
		Run("hold E", "frames 40", "release E", "press G", "click Statics");
		ClickPictureOf("FloorTile");
		Run("click 640 600", "press G", "click GUnits");
		ClickPictureOf("placeholder");
		Run("click 640 600", "press Escape");
		// Single throws unless exactly one placeholder exists, so callers expect a scene without
		// placeholders beforehand.
		return SceneManager.Self.gameUnits.Single(u => u.gameUnitID == "placeholder");
	}

	static GameUnit[] Placeholders()
	{
		return SceneManager.Self.gameUnits.Where(u => u.gameUnitID == "placeholder").ToArray();
	}

	[Fact]
	public void TheSceneEditorPlacesAUnitOnTheFloorAndEditsIt()
	{
		StartEditor();
		NewScene("Scenes", "room1");
		Run("click GUnits");
		Assert.True(Shows("placeholder"));
		Run("click Statics");
		Assert.True(Shows("FloorTile") && Shows("RoomPrefab"));

		GameUnit unit = PlaceUnitOnAFloor();
		Assert.Single(SceneManager.Self.gamePrefabs, p => p.name == "FloorTile");
		// The unit sits on the floor at height zero, within a hundredth, and ahead of the raised
		// camera along z.
		Assert.InRange(unit.gameObject.transform.position.y, -0.01f, 0.01f);
		Assert.InRange(unit.gameObject.transform.position.z, 20f, 35f);

		Run("click show hierarchy", "click placeholder");
		Assert.Same(unit.gameObject, EditorGui.Self.selectedObject);
		// Field 2 of the selected object's window takes the z position, as the assert shows; R
		// between the edits turns the unit 90 degrees about y.
		TypeInto("Selected object", 2, "30");
		Run("press R");
		TypeInto("Selected object", 6, "box");
		Assert.Equal(30f, unit.gameObject.transform.position.z);
		Assert.Equal(90f, unit.gameObject.transform.eulerAngles.y, 3);
		Assert.Equal("box", unit.rpgUnit.objectStats["Generics"]["LABEL"].asString);
		// A lone minus does not parse as a number, and the position stays at 30.
		TypeInto("Selected object", 2, "-");
		Assert.Equal(30f, unit.gameObject.transform.position.z);

		// Control+D duplicates the selection and Delete removes the new copy, leaving only the
		// first unit.
		Run("hold LeftControl", "press D", "release LeftControl");
		Assert.Equal(2, Placeholders().Length);
		Run("press Delete");
		Assert.Equal(new[] { unit }, Placeholders());

		ClickPictureOf("placeholder");
		Run("click 640 590", "press Escape");
		Assert.Equal(2, Placeholders().Length);
		// Control+Shift+Z takes back the latest placement, again leaving only the first unit.
		Run("hold LeftControl", "hold LeftShift", "press Z", "release LeftShift", "release LeftControl");
		Assert.Equal(new[] { unit }, Placeholders());
	}

	[Fact]
	public void ASavedSceneComesBackFromItsFileAndFromATry()
	{
		StartEditor();
		NewScene("Scenes", "room2");
		PlaceUnitOnAFloor().gameObject.transform.position = new Vector3(1f, 0f, 28f);
		Run("click Save", "frames 3");
		// Save writes the scene under the scratch data path, in the Scenes folder, named after the
		// scene.
		Assert.True(File.Exists(data + "/StreamingAssets/Scenes/room2.scene"));

		Run("click Load", "click Scenes");
		Assert.True(Shows("room2"));
		ClickPictureOf("room2");
		Run("frames 10");
		// Loading brings back the moved position and exactly one floor tile.
		Assert.Equal(new Vector3(1f, 0f, 28f), Placeholders().Single().gameObject.transform.position);
		Assert.Single(SceneManager.Self.gamePrefabs, p => p.name == "FloorTile");

		Run("click TRY", "frames 10");
		Assert.True(EditorGui.Self.playMode());
		// The unit is moved while trying; after Control+E and STOP the saved position returns, so
		// changes made during a try do not stay.
		Placeholders().Single().gameObject.transform.position = Vector3.zero;
		Run("hold LeftControl", "press E", "release LeftControl", "click STOP", "frames 10");
		Assert.False(EditorGui.Self.playMode());
		Assert.Equal(new Vector3(1f, 0f, 28f), Placeholders().Single().gameObject.transform.position);
	}

	[Fact]
	public void ASceneLogicMadeInTheLogicEditorIsSavedReopenedAndRunsInATry()
	{
		StartEditor();
		NewScene("Scenes", "room3");
		Run("click 21 112", "click Main");
		Assert.True(Shows("state"));

		Run("click state", "type InitState", "click OK", "click Add block", "type LEBTimer", "click LEBTimer", "click Add LEBTimer");
		// Until saved, the logic window's title carries (modified); the new timer block's two
		// fields take 1 and 1, which show again as T: 1 L: 1(0) after the reload.
		TypeInto("SceneLogics/room3/Main.logic (modified)", 0, "1");
		TypeInto("SceneLogics/room3/Main.logic (modified)", 1, "1");
		Run("mouse 200 106", "hold Mouse0", "mouse 500 406", "release Mouse0");
		Run("click state", "type SetVar", "click OK", "click Add block", "type LEBSetGlobalVar", "click LEBSetGlobalVar", "click Add LEBSetGlobalVar");
		TypeInto("SceneLogics/room3/Main.logic (modified)", 0, "test");
		TypeInto("SceneLogics/room3/Main.logic (modified)", 1, "done");
		TypeInto("SceneLogics/room3/Main.logic (modified)", 2, "1");
		Run("click Propagate", "click 110 110", "click Save");
		// After Save the title has lost its (modified) mark.
		Assert.True(ShowsWindow("SceneLogics/room3/Main.logic"));

		Run("click 21 64", "click Save", "click Load", "click Scenes");
		ClickPictureOf("room3");
		Run("frames 10", "click 21 112", "click Main");
		// The scene was loaded anew, so both states, the global-variable block's text and the
		// timer values come from the saved file.
		Assert.True(ShowsWindow("InitState") && ShowsWindow("SetVar") && Shows("SetGlobalVar test.done") && Shows("T: 1 L: 1(0)"));

		Run("click TRY", "frames 150");
		// 150 frames of trying let the timer run and the set-var block store 1 in test.done.
		Assert.Equal(1f, GlobalVariablesManager.Self.getProperty("test", "done").floatValue);
		Run("hold LeftControl", "press E", "release LeftControl", "click 49 21", "click global variables", "click test");
		Assert.True(Shows("1.0000"));
	}

	[Fact]
	public void TheVariablesToolAndTheStatsInspectorEditValues()
	{
		StartEditor();
		NewScene("Scenes", "room4");
		Run("click 49 21", "click global variables", "click new group", "type level", "click OK", "click new var", "type coins", "click OK");
		// Field 1 of the variables window takes the new variable's value, read back as a float.
		TypeInto("Global variables", 1, "12");
		Assert.Equal(12f, GlobalVariablesManager.Self.getProperty("level", "coins").floatValue);

		Run("click 17 21", "click 21 64");
		GameUnit unit = PlaceUnitOnAFloor();
		Run("click show hierarchy", "click placeholder", "click 21 160");
		Assert.True(Shows("Override default AI") && Shows("LABEL"));
		GUIControl label = GUIPass.Find("LABEL").First();
		// The field for LABEL is the one in the same window on the same row, found by an equal top
		// y.
		ClickAt(GUIPass.shown.First(c => c.kind == "field" && c.window == label.window && c.rect.y == label.rect.y).rect.center);
		Run("type heavy");
		Assert.Equal("heavy", unit.rpgUnit.objectStats["Generics"]["LABEL"].asString);
	}

	[Fact]
	public void TheCatalogEditorAddsAndEditsKeysThatTheMenusShowAfterARestart()
	{
		StartEditor();
		NewScene("Scenes", "room5");
		Run("click 49 21", "click new", "type MENU_HELLO", "click OK");
		TypeInto("Catalog", 1, "Hello there");
		// With field 0 changed to MENU_PLAY, field 1's next text lands on that key, as the main
		// menu's PLAY NOW after the restart shows.
		TypeInto("Catalog", 0, "MENU_PLAY");
		TypeInto("Catalog", 1, "PLAY NOW");

		// Booting without the editor keeps data, so the game reads the catalog edited in the
		// scratch copy.
		Boot(false);
		Assert.Equal("MainMenu", GameHost.Screen.StateName());
		Assert.Contains("PLAY NOW", GameHost.Screen.VisibleLabels().Select(l => l.text));
		Assert.Equal("Hello there", CatalogManager.Self["MENU_HELLO"]);
	}

	[Fact]
	public void ARoomSavesItsSizeTypeAndDoorsForTheGenerator()
	{
		StartEditor();
		NewScene("Prefabs", "dungeon_room1");
		Run("click Statics");
		ClickPictureOf("RoomPrefab");
		// Field 0 of the Room window sets the width to 2; the height stays 1.
		TypeInto("Room", 0, "2");
		Run("click Apply", "click challenge");
		Run("hold S", "frames 90", "release S", "hold E", "frames 40", "release E", "hold A", "frames 40", "release A");
		Transform door = RoomEditorBehaviour.Self.transform.Find("0");
		// Aims one unit above the room editor's child named 0, the door clicked below.
		Vector3 onScreen = Camera.main.WorldToScreenPoint(door.position + Vector3.up);
		// WorldToScreenPoint counts y up from the bottom while the click counts down from the top,
		// so y is flipped: on a screen 720 high, a point at y 200 is clicked at 520.
		ClickAt(new Vector2(onScreen.x, UnityEngine.Screen.height - onScreen.y));
		Run("click active", "click Save", "frames 3");

		string prefabs = data + "/StreamingAssets/Prefabs/";
		Assert.True(File.Exists(prefabs + "dungeon_room1.scene"));
		// The room's size, type and doors are kept in a .room file beside the scene file, read
		// here as saved properties.
		SavedataProperties room = SavedataProperties.deserializeFromFile(prefabs + "dungeon_room1.scene.room");
		Assert.Equal(2, room.getInt("RoomPrefab.width"));
		Assert.Equal(1, room.getInt("RoomPrefab.height"));
		Assert.Equal(RoomType.challenge, (RoomType)room.getInt("RoomPrefab.type"));
		// Only door 0 was clicked and made active, so door 1 stays inactive.
		Assert.True(room.getBool("RoomPrefab.door0.active"));
		Assert.False(room.getBool("RoomPrefab.door1.active"));
	}
}
