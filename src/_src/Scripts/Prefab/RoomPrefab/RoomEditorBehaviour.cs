/*
 * Edits the metadata of a room prefab inside the level editor: its size in grid units, room type,
 * treasure, enemy and tier boosts, spawn tags, and one door marker per unit of perimeter edge.
 * Start registers the component with EditorGui and applies any properties that OnLoadScene stored
 * earlier, so OnLoadScene has to run before Start to take effect. resize rebuilds the door
 * markers, and onMouseDown and the GUI window select and edit them. OnSaveScene writes everything,
 * plus each spawn point's own data, to a .room file, and refreshOcluders regenerates occluder
 * tiles over the room footprint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class RoomEditorBehaviour : MonoBehaviour, EditorGui.EditorExtension{
	

	private int width=1, height=1, tierBoost;
	private RoomType type=RoomType.normal;
	private float treasureBoost=1, enemyBoost=1;
	private string zoneSpawnTags=string.Empty;


	/// <summary>
	/// Keeps door state apart from its marker object, so resize can move the state onto a new
	/// marker; typeOfDoor is a bit mask of DoorType flags, and refresh mirrors the state into the
	/// marker's OPEN, CLOSE, IN and OUT children.
	/// </summary>
	private class DoorMetadata{
		private bool _active;
		private GameObject _obj;
		public uint typeOfDoor = 3;
		public DoorMetadata(GameObject _obj){
			// Assigning through the property runs refresh at once, so a new marker starts with
			// CLOSE shown because active is false.
			this.obj = _obj;
		}
		public bool active{
			get{
				return _active;
			}
			set{
				// Refresh only on a real change, since the GUI toggle assigns this every frame.
				if(value == _active)
					return;
				_active = value;
				refresh();
			}
		}
		public bool isOfType(DoorType _typeOfDoor){
			// True when the mask shares any bit with the given flag.
			return (typeOfDoor & (uint)_typeOfDoor) != 0;
		}
		public void setTypeOfDoor(DoorType _typeOfDoor){
			typeOfDoor = typeOfDoor | (uint)_typeOfDoor;
		}
		public void resetTypeOfDoor(DoorType _typeOfDoor){
			typeOfDoor = typeOfDoor & ~(uint)_typeOfDoor;
		}
		public GameObject obj{
			get{
				return _obj;
			}
			// Unlike active, this always refreshes, so state moved by resize is redrawn on its new
			// marker.
			set{
				_obj = value;
				refresh();
			}
		}
		public void select(){
			obj.transform.FindChild("SELECTION").gameObject.SetActive(true);
		}
		public void deselect(){
			obj.transform.FindChild("SELECTION").gameObject.SetActive(false);
		}
		public void refresh(){
			if(active)
			{
				obj.transform.FindChild("OPEN").gameObject.SetActive(true);
				obj.transform.FindChild("CLOSE").gameObject.SetActive(false);

				// IN and OUT are only updated while the door is open; a closed door leaves them as
				// they were under the hidden OPEN child.
				obj.transform.FindChild("OPEN").FindChild("IN").gameObject.SetActive(isOfType(DoorType.doorIn));
				obj.transform.FindChild("OPEN").FindChild("OUT").gameObject.SetActive(isOfType(DoorType.doorOut));
			}
			else
			{
				obj.transform.FindChild("CLOSE").gameObject.SetActive(true);
				obj.transform.FindChild("OPEN").gameObject.SetActive(false);
			}
		}
	}

	public void OnMarker ()
	{
        // Removing this component with DestroyImmediate runs OnDestroy at once, which unregisters
        // it from EditorGui.
        EditorGui.Self.placeMarker();
		// empty the selection
		EditorGui.Self.gameObjectSelector.clearSelection();
		
		// we keep the room behaviour but not this script
		EditorGui.Self.destroyMarker();
		
		// remove script
		DestroyImmediate(this);
	}

	/// <summary>
	/// One entry per perimeter door, ordered bottom edge, top edge, left edge, right edge; Start,
	/// OnSaveScene and the marker names all rely on this order.
	/// </summary>
	private DoorMetadata[] editorDoorsMetadata;

	private static RoomEditorBehaviour _self;
	public static RoomEditorBehaviour Self{
		get{
			return _self;
		}
	}
	void Start () {
		// Without an EditorGui the component deletes itself. Otherwise a 1x1 room is built first
		// and then resized to the loaded size, and the loop overwrites each door's active flag and
		// type from the saved keys, defaulting to inactive and type 3.
		if(EditorGui.Self != null)
		{
			_self = this;
			this.transform.position = Vector3.zero;
			EditorGui.Self.editorExtensions.Add(this);
            EditorGui.Self.editorGrid.cellWidth = 1;
            EditorGui.Self.editorGrid.macroCellWidth = RoomBehaviour.unitSize;
			// Places the window near the bottom right: with the 500x300 default on a 1920x1080
			// screen, x = 1920 - 250 - 750 = 920 and y = 1080 - 300 - 100 = 680.
			windowRect.x = Screen.width - 250 - this.windowRect.width*1.5f;
			windowRect.y = Screen.height - this.windowRect.height - 100.0f;
		}
		else
		{
			DestroyImmediate(this);
			return;
		}
		resize(width, height);

		if(loadedProperties != null){
			// A missing width or height key reads as 0, which yields an empty door array.
			resize( loadedProperties.getInt("RoomPrefab.width", 0),
					loadedProperties.getInt("RoomPrefab.height", 0));
			type = (RoomType) loadedProperties.getInt("RoomPrefab.type", 0);
			treasureBoost = loadedProperties.getFloat("RoomPrefab.treasureBoost", 1f);
			enemyBoost = loadedProperties.getFloat("RoomPrefab.enemyBoost", 1f);
			tierBoost = loadedProperties.getInt("RoomPrefab.tierBoost", 0);
			zoneSpawnTags = loadedProperties.getString("RoomPrefab.zoneSpawnTags", null);
			for(int i=0; i<editorDoorsMetadata.Length; i++){
				editorDoorsMetadata[i].active = loadedProperties.getBool("RoomPrefab.door"+i+".active", false);
				editorDoorsMetadata[i].typeOfDoor = (uint) loadedProperties.getInt("RoomPrefab.door"+i+".type", 3);
				editorDoorsMetadata[i].refresh();
			}
		}
	}

	private int editWidth, editHeight;
	/// <summary>
	/// Old marker objects are destroyed, but door state on edges that still exist is carried onto
	/// the new markers by its position along the edge; doors beyond the old width or height start
	/// fresh. Setting editWidth and editHeight keeps the GUI fields in step with the applied size.
	/// </summary>
	private void resize(int w, int h){
		editWidth = w;
		editHeight = h;
		if(editorDoorsMetadata != null){
			foreach(DoorMetadata dd in editorDoorsMetadata)
				Destroy(dd.obj);
		}
		DoorMetadata[] oldEditorDoorsMetadata = editorDoorsMetadata;
		int oldWidth = width;
		int oldHeight = height;

		this.width = w;
		this.height = h;

		// Example for w=2, h=3: ten doors, 0-1 on the bottom edge (z=0), 2-3 on the top edge, 4-6
		// on the left edge (x=0) and 7-9 on the right edge.
		editorDoorsMetadata = new DoorMetadata[w*2+h*2];
		GameObject prefab = (GameObject) Resources.Load("DoorMarker");
		for(int j=0; j<2; j++)
		{
			for(int i=0; i<this.width ; i++)
			{
				int index = this.width*j + i;
				GameObject d = Instantiate(prefab);
				// The marker's name is its index, which onMouseDown parses back to find the door.
				d.name = index.ToString();
				d.transform.parent = this.transform;
				d.transform.localPosition = new Vector3(i*RoomBehaviour.unitSize + RoomBehaviour.unitSize/2, 0, this.height*RoomBehaviour.unitSize*j);
				switch(j)
				{
					case 0: d.transform.forward = Vector3.back; break;
					case 1: d.transform.forward = Vector3.forward; break;
				}
				if(i < oldWidth && oldEditorDoorsMetadata != null)
				{
					// The old index uses oldWidth because the old array was laid out for the old
					// size.
					editorDoorsMetadata[index] =  oldEditorDoorsMetadata[oldWidth*j + i];
					editorDoorsMetadata[index].obj = d;
				}
				else
				{
					editorDoorsMetadata[index] = new DoorMetadata(d);
				}
			}
			for(int i=0; i<this.height ; i++)
			{
				int index = this.width*2 + this.height*j + i;
				GameObject d = Instantiate(prefab);
				d.name = index.ToString();
				d.transform.parent = this.transform;
				d.transform.localPosition = new Vector3(this.width*RoomBehaviour.unitSize*j, 0, i*RoomBehaviour.unitSize + RoomBehaviour.unitSize/2);
				switch(j)
				{
					case 0: d.transform.forward = Vector3.left; break;
					case 1: d.transform.forward = Vector3.right; break;
				}
				if(i < oldHeight && oldEditorDoorsMetadata != null)
				{
					// Side doors began at 2*oldWidth in the old layout.
					editorDoorsMetadata[index] = oldEditorDoorsMetadata[oldWidth*2 + oldHeight*j + i];
					editorDoorsMetadata[index].obj = d;
				}
				else
				{
					editorDoorsMetadata[index] = new DoorMetadata(d);
				}
			}
		}
		// In build mode, tile placement is locked to the room footprint in tile cells; for
		// example, with a unitSize of 10 and width 2, x is locked to 0..19.
		if(EditorGui.Self != null && !EditorGui.Self.playMode())
		{
			TileMap3dManager.Self.enableLockExtents(0, this.width * RoomBehaviour.unitSize-1, 0, this.height * RoomBehaviour.unitSize-1);
		}else{
			//hide doors while not in build mode
			foreach(DoorMetadata dd in editorDoorsMetadata)
				dd.obj.SetActive(false);
		}
	}
	public void onMouseDown(){
		// Only colliders on the ignore-raycast layer can be hit. A hit counts only when its
		// rigidbody is a direct child of this room and its name parses as a door index; all doors
		// are deselected first, so only one highlight shows.
		Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit rh;
		if(Physics.Raycast(mouseRay, out rh , 10000, 1<<GameOptions.ignoreRaycastLayer)){
			if(rh.rigidbody != null &&
			   rh.rigidbody.transform.parent == this.transform){
				int index = 0;
				string s = rh.rigidbody.name;
				if(int.TryParse(s, out index)){
					foreach(DoorMetadata d in editorDoorsMetadata)
						d.deselect();
					editorDoorsMetadata[index].select();
					selectedDoor = index;
				}
			}
		}
	}

	private Rect windowRect = new Rect(0,0,500,300);
    /// <summary>
    /// -1 means no door is selected; editorWindow range-checks the value because resize can shrink
    /// the array.
    /// </summary>
    private int selectedDoor = -1;
	public Rect[] getWindowRects(){
		return new Rect[1]{windowRect};
	}
	
	void OnGUI(){
		// Draws only while EditorGui's first tool and first subtool are selected.
		if(EditorGui.Self == null ||
           EditorGui.Self.selectedTool != 0 ||
           EditorGui.Self.selectedSubTool != 0)
			return;
        if (Event.current.type == EventType.KeyDown &&
            Event.current.keyCode == KeyCode.Escape)
        {
            selectedDoor = -1;
            foreach (DoorMetadata d in editorDoorsMetadata)
                d.deselect();
        }
		LEGUIHelper.updateGUI();
		windowRect = GUI.Window (22472,windowRect, editorWindow, "Room");
	}

	private void editorWindow(int id){
		GUILayout.BeginHorizontal();
			GUILayout.Label("Size");
			// TryParse writes 0 when the text does not parse, so clearing a field sets the pending
			// size to 0; nothing changes until Apply is pressed.
			string input = GUILayout.TextField(editWidth.ToString());
			int.TryParse(input, out editWidth);
			input = GUILayout.TextField(editHeight.ToString());
			int.TryParse(input, out editHeight);
			if(GUILayout.Button("Apply"))
				resize(editWidth, editHeight);
		GUILayout.EndHorizontal();

		var values = (RoomType[])Enum.GetValues( typeof(RoomType) );
		// Toolbar works on positions, so the current type is mapped to its index among the enum's
		// values and back; an unknown value falls back to the first entry.
		int selectedIndex = Array.IndexOf(values, type);
		if(selectedIndex < 0)
			selectedIndex = 0;
		type = (RoomType)values.GetValue(GUILayout.Toolbar(selectedIndex, Enum.GetNames (typeof(RoomType))));

		GUILayout.BeginHorizontal();
			treasureBoost = LEGUIHelper.floatField("TreasureBoost", treasureBoost);
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal();
			enemyBoost = LEGUIHelper.floatField("EnemyBoost", enemyBoost);
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal();
			tierBoost = LEGUIHelper.intField("TierBoost", tierBoost);
		GUILayout.EndHorizontal ();
		
		GUILayout.BeginHorizontal();
			zoneSpawnTags = LEGUIHelper.stringField("ZoneSpawnTags", zoneSpawnTags);
		GUILayout.EndHorizontal ();

		if(GUILayout.Button("refresh occluders"))
			refreshOcluders();

		GUILayout.FlexibleSpace();
		GUILayout.Label("Selected door");

		if(selectedDoor >= 0 && selectedDoor < editorDoorsMetadata.Length){
			editorDoorsMetadata[selectedDoor].active = GUILayout.Toggle(editorDoorsMetadata[selectedDoor].active, "active");
			if(editorDoorsMetadata[selectedDoor].active)
			{
				// Each flag's toggle sets or clears its bits every frame, and refresh runs only
				// when the toggle actually changed.
				foreach(DoorType t in Enum.GetValues(typeof(DoorType))){
					bool on = editorDoorsMetadata[selectedDoor].isOfType(t);
					bool result = GUILayout.Toggle(on, t.ToString());
					if(result)
						editorDoorsMetadata[selectedDoor].setTypeOfDoor(t);
					else
						editorDoorsMetadata[selectedDoor].resetTypeOfDoor(t);
					if(on != result)
						editorDoorsMetadata[selectedDoor].refresh();
				}
			}
		}
		
	}

	/// <summary>
	/// Door keys are written by array index, so the index layout from resize is part of the saved
	/// format that Start reads back.
	/// </summary>
	public void OnSaveScene (SavedataProperties properties)
	{
		properties.setInt("RoomPrefab.width", this.width);
		properties.setInt("RoomPrefab.height", this.height);
		properties.setInt("RoomPrefab.type", (int)this.type);
		properties.setFloat("RoomPrefab.treasureBoost", this.treasureBoost);
		properties.setFloat("RoomPrefab.enemyBoost", this.enemyBoost);
		properties.setInt("RoomPrefab.tierBoost", this.tierBoost);
		
		properties.setString("RoomPrefab.zoneSpawnTags", this.zoneSpawnTags);

		for(int i=0;i<editorDoorsMetadata.Length; i++){
			properties.setBool("RoomPrefab.door"+i+".active", editorDoorsMetadata[i].active);
			properties.setInt("RoomPrefab.door"+i+".type", (int)editorDoorsMetadata[i].typeOfDoor);
		}

		//saved spawn points
		int count = 0;
		for(int i=0; i<spawnPoints.Count; i++){
			string key = "RoomPrefab.gameUnitSpawn"+count;
			// Each spawn point saves into its own fresh property set. Only the last dotted part of
			// each key is kept, under this spawn's prefix; for example, a key a.b becomes
			// RoomPrefab.gameUnitSpawn0.b.
			SavedataProperties data = new SavedataProperties();
			spawnPoints[i].OnSaveScene(data);
			properties.setVector3(key+".position", spawnPoints[i].transform.position);
			properties.setBool(key+".isPack", spawnPoints[i].isPack());
			foreach(string s in data.keys){
				properties.set(key + Path.GetExtension(s), data[s]);
			}
			count++;
		}
		properties.setInt("RoomPrefab.gameUnitSpawnCount", count);

		if(EditorGui.Self != null)
		{   
				// Without an EditorGui the properties are only filled in, and no file is written.
				properties.serializeToFile(
					Application.streamingAssetsPath + "/" +
						EditorGui.Self.savePath + "/" +
						EditorGui.filename+".room");
		}
	}

	private SavedataProperties loadedProperties;
	public void OnLoadScene (SavedataProperties properties)
	{
		// The properties are only stored here; Start applies them.
		loadedProperties = properties;
	}



	void OnDestroy(){
		// Clears the singleton and unregisters, so EditorGui stops calling this extension.
		_self = null;
		if(EditorGui.Self != null)
			EditorGui.Self.editorExtensions.Remove(this);
	}

	public List<RoomSpawnPointBehaviour> spawnPoints = new List<RoomSpawnPointBehaviour>();
	
	/// <summary>
	/// For each tile cell of the footprint, removes occluder tiles and then, if the cell behind
	/// (j-1) has no occluder-generating tile, adds at most one occluder. A full Occluder needs the
	/// front, front-left and front-right cells to generate occluders and the cell two ahead not to.
	/// A Left or RightOccluder pillar needs the front and only one front side to generate, and the
	/// cell behind to hold some tile. The front-left and front-right checks make the three cases
	/// exclude each other.
	/// </summary>
	private void refreshOcluders(){
		for(int i=0; i<width*RoomBehaviour.unitSize; i++){
			for(int j=0; j<height*RoomBehaviour.unitSize; j++){
				var tiles = TileMap3dManager.Self.getTiles(i, j, null);
				if(tiles == null || tiles.Count == 0)
					continue;
				// Iterating a copy keeps the loop independent of deleteTile changing the list.
				foreach(TileMap3dManager.Tile tile in tiles.ToArray()){
					if(tile.type == "occluder"){
						TileMap3dManager.Self.deleteTile(i, j, 
						                                 tile.layer, 
                                                         tile.type, 
						                                 TileMap3dManager.Self.currentMap);
                    }
				}
                    if(!needOccluders(i, j - 1)){ // if there are no tiles in the back
                        
                        if( needOccluders(i, j + 1) && // if there are tiles in front
                            needOccluders(i - 1, j + 1) && // if there are tiles on the left side
                            needOccluders(i + 1, j + 1)) // if there are tiles on the right
                        {
                            if(!needOccluders(i, j + 2)  || // and there are no back tiles on the position
                                noTiles(i, j + 2)) // and no tiles at all
                            {
                                TileMap3dManager.Self.addTile(
                                    new TileMap3dManager.Tile(
                                        "Occluder",
                                        0,
                                        0f,
                                        new Tile3dBehaviour.Coord(
                                            i, 
                                            j)),
                                    null);
                            }
                        }
                        // add left pillar
                        if( needOccluders(i, j + 1) && // if there are tiles in front
                            needOccluders(i - 1, j + 1) && // and there are tiles on the left side
                            !needOccluders(i + 1, j + 1) && // and there are no tiles on the right side
                            !noTiles(i, j - 1))
                        {
                            TileMap3dManager.Self.addTile(
                                new TileMap3dManager.Tile(
                                    "LeftOccluder",
                                    0,
                                    0f,
                                    new Tile3dBehaviour.Coord(
                                        i,
                                        j)),
                                    null);
                        }
                        // add right pillar
                        if( needOccluders(i, j + 1) && // if there are tiles in front
                            needOccluders(i + 1, j + 1) && // and there are tiles on the right side
                            !needOccluders(i - 1, j + 1) && // and there are no tiles on the left side
                            !noTiles(i, j - 1))
                        {
                            TileMap3dManager.Self.addTile(
                                new TileMap3dManager.Tile(
                                    "RightOccluder",
                                    0,
                                    0f,
                                    new Tile3dBehaviour.Coord(
                                        i,
                                        j)),
                                    null);
                        }   
                    }
			}
		}
	}
	/// <summary>
	/// Cells outside the room, such as j-1 = -1 on the first row, are looked up the same way.
	/// </summary>
	private bool needOccluders(int x, int y){
		var tiles = TileMap3dManager.Self.getTiles(x, y, null);
		if(tiles == null)
			return false;
		foreach(TileMap3dManager.Tile tile in tiles.ToArray()){
			if(TileMap3dManager.Self.tilesetsMetadata.tilesMetadatas[tile.name].generateOccluders)
				return true;
		}
		return false;
	}
	private bool noTiles(int x, int y){
		// An absent list and an empty one both count as no tiles.
		var tiles = TileMap3dManager.Self.getTiles(x, y, null);
		if(tiles == null)
			return true;
		if(tiles.Count == 0)
			return true;
		return false;
	}
}
