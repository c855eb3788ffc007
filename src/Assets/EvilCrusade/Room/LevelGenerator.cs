using System.Collections;
using System.Collections.Generic;
using System.IO;

using Random = UnityEngine.Random;

using UnityEngine;

using BelnoTec.Pathfind.NavMesh;

// LevelGenerator ist allgemeiner Generator, welcher von dessen Child-Klassen ausformuliert werden muss.
// LevelGenerator sucht nach Räumen, siehe `loadMetadata()`
// Für jeden Raum wird ein RoomMetadata-Datensatz angelegt und in `roomsMetadata` geschrieben.
// Neben dem `roomsMetadata`-Inhalt füllt der LevelGenerator die Membervariablen `roomsMetadataDictionary`, `roomsByType`, `roomsByName`, `roomsByDoor` und `roomsByDoorName`.
public abstract class LevelGenerator
{
    /// Das Ergebnis der `loadMetadata`-Methode
    protected RoomMetadata[] roomsMetadata;
    /// Das zugeordnete LevelGeneratorBehaviour-Objekt
    protected LevelGeneratorBehaviour generatorBehaviour; 
    /// Das Tileset, das in der Level-Generierung benutzt wird.
    protected string tileset;

    /// `LevelGenerator`-Konstruktor
    /// Parameter:
    /// `_generatorBehaviour`: Der geerbte LevelGeneratorBehaviour
    public LevelGenerator(LevelGeneratorBehaviour _generatorBehaviour)
    {
        generatorBehaviour = _generatorBehaviour;
    }

    /// <summary>
    /// Keyed by the file name without extension, with case preserved, and addRoom looks rooms up by
    /// exactly that name. roomsByName and roomsByDoorName use the lowercased part before the first
    /// dot instead.
    /// </summary>
    protected Dictionary<string, RoomMetadata> roomsMetadataDictionary = new Dictionary<string, RoomMetadata>();
    protected Dictionary<RoomType, List<RoomMetadata>> roomsByType = new Dictionary<RoomType, List<RoomMetadata>>();
    protected List<RoomBehaviour> rooms = new List<RoomBehaviour>();
    protected Dictionary<DoorDirection, Dictionary<RoomType, List<RoomMetadata>>> roomsByDoor = new Dictionary<DoorDirection, Dictionary<RoomType, List<RoomMetadata>>>();
    protected Dictionary<DoorDirection, Dictionary<string, RoomMetadata>> roomsByDoorName = new Dictionary<DoorDirection, Dictionary<string, RoomMetadata>>();
    protected Dictionary<string,RoomMetadata> roomsByName = new Dictionary<string, RoomMetadata>();

    /// Liest die Dateien im streamingAssets/Prefabs/-Verzeichnis auf Existenz des Prefixes laut Tileset und verarbeitet diese.
    /// Erstellt am Ende Einträge in `roomsMetadata`, `roomsMetadataDictionary`, `roomsByType`, `roomsByName`, `roomsByDoor` und `roomsByDoorName`.
    public void loadMetadata(string _tileset)
    {
        // The lookup tables are never cleared here, so this expects to run once per generator. A
        // repeated room name makes roomsMetadataDictionary.Add throw ArgumentException.
        tileset = _tileset;

        // Alle Räume im Dateisystem finden
        var roomPrefabFiles = Directory.GetFiles(Application.streamingAssetsPath + "/Prefabs", "*.room");
        // The array is sized for every .room file. Entries for files rejected by the tileset
        // filter stay null, so readers of roomsMetadata must skip nulls.
        roomsMetadata = new RoomMetadata[roomPrefabFiles.Length];

        // Jeden PrefabRaum einzeln einlesen
        for (int i = 0; i < roomsMetadata.Length; i++)
        {
            // RoomMetadata aus der SavedataProperties aufbauen

            string fileName = Path.GetFileNameWithoutExtension(roomPrefabFiles[i]).ToLower();
            // "*" accepts every file. Otherwise the name must start with the tileset plus an
            // underscore, ignoring case: tileset "Dirt" accepts "dirt_hall" but not "dirthall".
            if( tileset != "*" && !fileName.StartsWith(tileset.ToLower()+"_") )
                continue;

            var savedataProperties = SavedataProperties.deserializeFromFile(roomPrefabFiles[i]);

            // Allgemeine Raummetadaten
            roomsMetadata[i] = new RoomMetadata();
            // Case is kept because the name also forms the resource path "Prefabs/" + name in
            // addRoom.
            roomsMetadata[i].name = Path.GetFileNameWithoutExtension(roomPrefabFiles[i]);
            roomsMetadata[i].unitsWidth = savedataProperties.getInt("RoomPrefab.width", 0);
            roomsMetadata[i].unitsHeight = savedataProperties.getInt("RoomPrefab.height", 0);
            roomsMetadata[i].type = (RoomType)savedataProperties.getInt("RoomPrefab.type", 0);
            // There is one door slot per unit of edge. Slots run bottom 0..w-1, top w..2w-1, left
            // 2w..2w+h-1, then right 2w+h..2w+2h-1, so a 3x2 room has 10 slots.
            roomsMetadata[i].doors = new DoorMetadata[roomsMetadata[i].unitsWidth * 2 + roomsMetadata[i].unitsHeight * 2];
            roomsMetadata[i].width = roomsMetadata[i].unitsWidth  * RoomBehaviour.unitSize;
            roomsMetadata[i].height = roomsMetadata[i].unitsHeight * RoomBehaviour.unitSize;  
            roomsMetadata[i].treasureBoost = savedataProperties.getFloat("RoomPrefab.treasureBoost", 1.0f);
            roomsMetadata[i].tierBoost = savedataProperties.getInt("RoomPrefab.tierBoost", 0);
            roomsMetadata[i].zoneSpawnTags = savedataProperties.getString("RoomPrefab.zoneSpawnTags", null);
            roomsMetadata[i].enemyBoost = savedataProperties.getFloat("RoomPrefab.enemyBoost", 1.0f);

            // "Dirt_Hall.v2" becomes "dirt_hall". Files sharing that prefix overwrite each other
            // here, so the last one read wins.
            string normalizedRoomName = roomsMetadata[i].name.Split(new char[] { '.' })[0].ToLower();
            roomsByName[normalizedRoomName] = roomsMetadata[i];

            // Türen
            for (int k = 0; k < roomsMetadata[i].doors.Length; k++)
            {
                roomsMetadata[i].doors[k] = new DoorMetadata();
                roomsMetadata[i].doors[k].room = roomsMetadata[i];
                roomsMetadata[i].doors[k].index = k;
                roomsMetadata[i].doors[k].active = savedataProperties.getBool("RoomPrefab.door" + k + ".active", false);
                // When the keys are missing, the door is inactive and of type 3.
                roomsMetadata[i].doors[k].typeOfDoor = (uint)savedataProperties.getInt("RoomPrefab.door" + k + ".type", 3);

                int sideIndex = k;
                if (k < roomsMetadata[i].unitsWidth * 2)
                {
                    //X Doors
                    int isTop = 0;
                    if (sideIndex >= roomsMetadata[i].unitsWidth)
                    {
                        isTop = 1;
                    }

                    int position = sideIndex - (roomsMetadata[i].unitsWidth * isTop);

                    // The door sits at the middle of its unit, on the bottom edge (z = 0) or the
                    // top edge (z = room height). For unitsWidth 3, unitsHeight 2 and k = 4, this
                    // is the top edge at position 1, with x = unitSize + unitSize / 2 and z = 2 *
                    // unitSize.
                    roomsMetadata[i].doors[k].position = new Vector3((position * RoomBehaviour.unitSize) + (RoomBehaviour.unitSize / 2), 0, roomsMetadata[i].unitsHeight * RoomBehaviour.unitSize * isTop);

                    switch (isTop)
                    {
                        case 0:
                            roomsMetadata[i].doors[k].direction = Vector3.back;
                            roomsMetadata[i].doors[k].directionSymbolic = DoorDirection.down;
                            break;
                        case 1:
                            roomsMetadata[i].doors[k].direction = Vector3.forward;
                            roomsMetadata[i].doors[k].directionSymbolic = DoorDirection.up;
                            break;
                    }
                    
                }
                else
                {
                    //Y Doors
                    sideIndex = sideIndex - roomsMetadata[i].unitsWidth * 2;

                    int isRight = 0;
                    if (sideIndex >= roomsMetadata[i].unitsHeight)
                    {
                        isRight = 1;

                    }

                    int position = sideIndex - (roomsMetadata[i].unitsHeight * isRight);

                    roomsMetadata[i].doors[k].position = new Vector3(roomsMetadata[i].unitsWidth * RoomBehaviour.unitSize * isRight, 0, (position * RoomBehaviour.unitSize) + (RoomBehaviour.unitSize / 2));

                    switch (isRight)
                    {
                        case 0:
                            roomsMetadata[i].doors[k].direction = Vector3.left;
                            roomsMetadata[i].doors[k].directionSymbolic = DoorDirection.left;
                            break;
                        case 1:
                            roomsMetadata[i].doors[k].direction = Vector3.right;
                            roomsMetadata[i].doors[k].directionSymbolic = DoorDirection.right;
                            break;
                    }
                    
                }

                DoorDirection symbolicDir = roomsMetadata[i].doors[k].directionSymbolic;
                // Only active doors are indexed by direction. Inactive slots stay in doors but are
                // never offered for matching and never get fillers.
                if (roomsMetadata[i].doors[k].active)
                {
                    if (!roomsByDoor.ContainsKey(symbolicDir))
                    {
                        roomsByDoor[symbolicDir]           = new Dictionary<RoomType, List<RoomMetadata>>();
                        roomsByDoorName[symbolicDir] = new Dictionary<string, RoomMetadata>();
                    }

                    if (!roomsByDoor[symbolicDir].ContainsKey(roomsMetadata[i].type))
                    {
                        roomsByDoor[symbolicDir][roomsMetadata[i].type] = new List<RoomMetadata>();
                    }

                    // A room with several active doors on one side is listed only once per
                    // direction and type.
                    if (!roomsByDoor[symbolicDir][roomsMetadata[i].type].Contains(roomsMetadata[i]))
                    {
                        roomsByDoor[symbolicDir][roomsMetadata[i].type].Add(roomsMetadata[i]);
                    }

                    string doorRoomName = roomsMetadata[i].name.Split(new char[] { '.' })[0].ToLower();
                    // Unlike roomsByName, here the first room read with a given normalized name
                    // keeps the slot.
                    if (!roomsByDoorName[symbolicDir].ContainsKey(doorRoomName))
                    {
                        roomsByDoorName[symbolicDir][doorRoomName] = roomsMetadata[i];
                    }


                    // A room enters roomsByDoor[dir] only through an active door on dir, so
                    // doorsByDirection[dir] exists for every room getRandomRoomByType finds there.
                    if ( !roomsMetadata[i].doorsByDirection.ContainsKey(symbolicDir) )
                        roomsMetadata[i].doorsByDirection[symbolicDir] = new DoorMetadataList();
                    roomsMetadata[i].doorsByDirection[symbolicDir].addDoor(roomsMetadata[i].doors[k]);
                }
            }

            // Wörterbucheinträge
            roomsMetadataDictionary.Add(roomsMetadata[i].name, roomsMetadata[i]);
            if (!roomsByType.ContainsKey(roomsMetadata[i].type))
            {
                roomsByType[roomsMetadata[i].type] = new List<RoomMetadata>();
            }

            roomsByType[roomsMetadata[i].type].Add(roomsMetadata[i]);

            int countGameUnitSpawns = savedataProperties.getInt("RoomPrefab.gameUnitSpawnCount", 0);

            // GameUnitSpawns
            roomsMetadata[i].gameUnitSpawns = new GUSpawnMetadata[countGameUnitSpawns];
            for (int j = 0; j < countGameUnitSpawns; j++)
            {
                string prefix = "RoomPrefab.gameUnitSpawn" + j;
                // Position and rotation are always read from the room file before the swap below.
                // Everything else comes from a preset when one loads, under that preset's own key
                // prefix.
                var gameUnitProperties = savedataProperties;
                var vector = gameUnitProperties.getVector3(prefix + ".position");
                var rotation   = gameUnitProperties.getFloat(prefix + ".rotation");
                // isPack and preset are always read from the room file, never from a preset.
                bool isPack = savedataProperties.getBool("RoomPrefab.gameUnitSpawn" + j + ".isPack", false);

                string preset = savedataProperties.getString("RoomPrefab.gameUnitSpawn" + j + ".preset", string.Empty);
                if (isPack)
                {
                    // With no preset, or when the preset does not load, the spawn keeps the room
                    // file's own "RoomPrefab.gameUnitSpawn" + j keys.
                    if (preset != string.Empty)
                    {
                        var pack = RoomPackSpawnPointBehaviour.loadPreset(preset);
                        if (pack != null)
                        {
                            gameUnitProperties = pack;
                            prefix = "RoomPackSpawnPoint";
                        }
                    }

                    // Defaults are radius 2, not forced, not boss, 100 percent, no pack preset and
                    // tier modifier 0.
                    roomsMetadata[i].gameUnitSpawns[j] = new GUPackSpawnMetadata(
                        vector,
                        rotation,
                        gameUnitProperties.getFloat(prefix + ".spawnRadius", 2.0f),
                        gameUnitProperties.getBool(prefix + ".forceSpawn", false),
                        gameUnitProperties.getBool(prefix + ".boss", false), 
                        gameUnitProperties.getFloat(prefix + ".spawnPercentual", 100.0f),
                        gameUnitProperties.getString(prefix + ".packPreset", null),
                        gameUnitProperties.getInt(prefix + ".tierModifier", 0)
                    );

                }
                else
                {
                    // Ist es ein vordefiniertes Preset, dann muss die SavedataProperties-Datei überschrieben werden.
                    if (preset != string.Empty)
                    {
                        var single = RoomSingleSpawnPointBehaviour.loadPreset(preset);
                        if (single != null)
                        {
                            gameUnitProperties = single;
                            prefix = "RoomSingleSpawnPoint";
                        }
                    }

                    // Mode defaults to 0, which is Mode.union.
                    roomsMetadata[i].gameUnitSpawns[j] = new GUSingleSpawnMetadata(
                        vector,
                        rotation,
                        (GUSingleSpawnMetadata.Mode)gameUnitProperties.getInt(prefix + ".mode", 0),
                        gameUnitProperties.getBool(prefix + ".forceSpawn", false),
                        gameUnitProperties.getBool(prefix + ".boss", false),
                        gameUnitProperties.getFloat(prefix + ".spawnPercentual", 100.0f),
                        gameUnitProperties.getString(prefix + ".gameUnitCategories", null),
                        gameUnitProperties.getInt(prefix + ".tierModifier", 0)
                    );
                }
            }

        }
    }

    /// Delegate für die `DrawComplete`-Callback-Funktion
    public delegate void OnDrawComplete();

    // Zum Zeichnen des kommplette Levels muss die Methode `drawNode()` mit dem Start-Node aufgerufen werden (siehe `drawLevel()`).
    // Dabei durchlauft diese Methode alle Subnodes.
    // Zum Abschluss durchläuft `drawDoor()` analog die `doorsToCreate`-Liste im RoomTreeNode. 
    // Die doorsToCreate-Einträge werden von der LevelGenerator.generate() Methode generiert und enthalten Zielraum/Tür-Informationen.
    // Im Anschluss werden in `finalizeGeneration()` fehlende Türen mit Türfüllern aufgefüllt und das NavMesh aktualisiert.

    // Queue für das breitensuch-basierte, inkrementelle Zeichnen der einzelnen RoomTreeNodes
    Queue<RoomTreeNode> drawNodeQueue = new Queue<RoomTreeNode>();

    /// Zeichnungs-Coroutine (Breitensuche). Wird von `drawLevel` aufgerufen.
    /// Parameter:
    /// `startNode`: Der Startknoten, von der aus die Zeichnung beginnt (von der Breitensuche via drawNodeQueue)
    /// `generateFillers`: Wird an `finalizeGeneration` weitergereicht
    /// `onComplete`: Callback für die Zeichnungs-Ende
    /// `timeout`: Nullable<float> als max. Zeit, die für eine Frame im Zeichen verwendet wird (wenn Null, dann sozusagen InfitiTimeout); Alles was dnach übrig bleibt, dass kommt in ein neue Frame (mit WaitForEndOfFrame)
    /// `loadingProcess`: Optional, ein Objekt, das die Ladefortschrittsanzeige steuert
    public System.Collections.IEnumerator drawLevel(RoomTreeNode startNode, bool generateFillers, OnDrawComplete onComplete, System.Nullable<float> timeout = null, SceneManager.LoadingProcess loadingProcess = null)
    {
        float t = Time.realtimeSinceStartup;

        // Alle Adiazentne RäumeBreitensuchen und zeichnen
        drawNode(startNode);

        // Breitensuche für ALLE nodes ausführen
        int i          = 0;
        // drawNode has already queued the whole tree in pre-order, parent before children.
        // drawCount is therefore the total, and each parent room is placed before its children.
        int drawCount = drawNodeQueue.Count;
        while (drawNodeQueue.Count > 0)
        {
            _drawNode(drawNodeQueue.Dequeue());
            // The budget is checked after each node, so one node may overrun it. A timeout of 0
            // yields after every node, and null draws everything in one frame.
            ++i;
            // Wenn die Zeit exceeded, dann bewege diesen Coroutine in den nächsten Renderzyklus
            if (timeout != null && (Time.realtimeSinceStartup - t) > timeout.Value)
            {
                // Progress is the fraction of nodes drawn, e.g. 30 of 120 gives 0.25.
                if (loadingProcess != null)
                {
                    loadingProcess.status = (float)i / (float)drawCount;
                }

                // Resumes at the end of the frame and resets t, giving every frame a fresh budget.
                yield return new WaitForEndOfFrame();
                t = Time.realtimeSinceStartup;
            }
        }

        if (loadingProcess != null)
        {
            loadingProcess.status = 1.0f;
        }

        // From here the order matters. drawDoor needs the roomObject of every node placed by the
        // loop above, and finalizeGeneration fills only active slots that drawDoor left without a
        // door.
        Easing.easeNextFrame(string.Empty, (es) =>
        {
            startNode.roomObject.open();
        });

        // Mit dem StartNode kann die Rekursion über alle Räume erneut ausgeführt werden.
        // Dieses Mal werden aber die Türen und die Raumum- bzw. einrandung erstellt.
        drawDoor(startNode);

        // Füllt Gänge / Raumöffnungen mit Erde 
        finalizeGeneration(generateFillers);

        // Ghettolösung, damit das Navmesh aktualisiert wird
        Easing.easeNextFrame(string.Empty, (es) =>
        {
            // The inner callback is only scheduled when the outer one runs, so the renderer is
            // enabled one step after the navmesh edits that drawDoor and addDoorFiller deferred to
            // the next frame.
            Easing.easeNextFrame(string.Empty, (_es) =>
            {
                BelnoTec.Pathfind.NavMesh.Navmesh.GetRootNavMesh(null).meshRenderer.enable();
            });
        });

        // Meldet die Levelgeneration, dass die anstehende Level-Komponentenoperationen (Türen zeichnen, Türen öffnen, MiniMap zeichnen) abgeschlossen sind
        if (onComplete != null)
        {
            // Called before the deferred callbacks above have run.
            onComplete();
        }
    }

    /// Erstellt die Warteschlange an Knoten, die gezeichnet werden sollen (inkl. der Children) - wird sofort geschalten
    /// Parameter:
    /// `startNode`: Wear Knoten mit der Baumtiefensuche anfängt
    public void drawNode(RoomTreeNode startNode)
    {
        if (startNode == null)
        {
            return;
        }

        // Recursive pre-order traversal, so recursion depth equals tree depth.
        drawNodeQueue.Enqueue(startNode);
        if (startNode.children != null)
        {
            foreach (var child in startNode.children)
            {
                drawNode(child);
            }
        }
    }

    /// Zeichnet den aktuellen, übergebenen Knoten
    /// Parameter:
    /// `startNode`: Der RoomTreeNode, der aus der Knotenwarteschlange `drawNodeQueue` entnommen wurde
    private void _drawNode(RoomTreeNode startNode)
    {
        // The room is placed at startingPos and recorded in rooms for finalizeGeneration, then
        // given the objects already assigned to the node.
        var room = addRoom(startNode.room.name, startNode.startingPos);
        startNode.roomObject = room;

        foreach (var i in startNode.objInRoom)
        {
            startNode.roomObject.registerObject(i.gameObject);
        }
    }

    /// Öffnet die Tür in den übergebenen RoomTreeNode
    /// Parameter:
    /// `startNode`: Der RoomTreeNode, von dem die Türöffnung ausgehen soll.
    public void drawDoor(RoomTreeNode startNode)
    {
        if (startNode == null)
        {
            return;
        }

        // Each entry creates one door from this node's room into the target room. The target
        // room's roomObject must already exist.
        foreach (var i in startNode.doorsToCreate)
        {
            var doorBehaviour = addDoor(startNode.roomObject, i.doorToCreate, i.targetRoom.roomObject, i.doorToMainCourse);
            // The navmesh link is made a frame later. The door reaches the callback through
            // es.param rather than through the loop variable.
            Easing.easeNextFrame(string.Empty, (es) =>
            {
                var door = (DoorBehaviour)es.param;
                var navmesh = BelnoTec.Pathfind.NavMesh.Navmesh.GetRootNavMesh(null);

                // Links one cell pair on each side of the door centre. The inner cell is half a
                // unit behind the door, the outer cell half a unit in front, and each is offset
                // half a unit sideways. For a door at (10,0,0) facing (0,0,-1), the pairs are
                // (10.5,0,0.5)-(10.5,0,-0.5) and (9.5,0,0.5)-(9.5,0,-0.5).
                foreach (int isLeft in new int[] { -1, 1 })
                {
                    BelnoTec.Pathfind.NavMesh.Navmesh.Key innerDoorKey = navmesh.getKey(door.transform.position - door.transform.forward * 0.5f - door.transform.right * 0.5f * isLeft - Vector3.up * 0f /* TILE_HEIGHT */);
                    BelnoTec.Pathfind.NavMesh.Navmesh.Key outerDoorKey = navmesh.getKey(door.transform.position + door.transform.forward * 0.5f - door.transform.right * 0.5f * isLeft - Vector3.up * 0f /* TILE_HEIGHT */);

                    // Cells are linked in both directions, and only when both exist.
                    if (navmesh.cells.ContainsKey(innerDoorKey) && navmesh.cells.ContainsKey(outerDoorKey))
                    {
                        navmesh.cells[innerDoorKey].Add(outerDoorKey);
                        navmesh.cells[outerDoorKey].Add(innerDoorKey);
                    }
                }
            }).param = doorBehaviour;
        }

        foreach (var node in startNode.children)
        {
            drawDoor(node);
        }
    }

    /// Finalisiert die Generierung beziehungsweise wird nach draw() ausgeführt (!= drawDoor()).
    /// hier drinne findet die Generung von Türfüllern und des Navmeshses wird ausgeführt.
    /// Parameter:
    /// `generateFillers`: Wird derzeit übergangen; das Füllen der Lücken außerhalb der Räume mit Boden ist abgeschaltet
    public void finalizeGeneration(bool generateFillers)
    {
        foreach (var room in rooms)
        {
            for (int i = 0; i < room.links.Length; i++)
            {
                // links and metadata.doors share the door index. Only active slots without a door
                // get a filler.
                if (room.links[i].door == null && room.metadata.doors[i].active)
                {
                    addDoorFiller(room, room.metadata.doors[i]);
                }
            }
        }

        // Ghettolösung, damit Das Navmesh aktualisiert wird
        BelnoTec.Pathfind.NavMesh.Navmesh.GetRootNavMesh(null).meshRenderer.enable();

        // "*" loads rooms of every tileset, so door and filler assets fall back to the "dirt" set.
        string tileset = this.tileset;
        if (tileset == "*")
            tileset = "dirt";

        // Das Auffüllen mit Bodenkacheln ist abgeschaltet
        generateFillers = false;
        if (generateFillers)
        {
            int extention = 10;
            int left = TileMap3dManager.Self.extents.left - extention;
            int right = TileMap3dManager.Self.extents.right + extention;
            int top = TileMap3dManager.Self.extents.top - extention;
            int bottom = TileMap3dManager.Self.extents.bottom + extention;

            for (int i = left; i < right; i++)
            {
                for (int j = top; j < bottom; ++j)
                {
                    var objlist = TileMap3dManager.Self.getTiles(i, j, null);
                    if (objlist == null || objlist.Count == 0)
                    {
                        TileMap3dManager.Self.addTile(new TileMap3dManager.Tile(tileset + "_filler", (short)2, 0, new Tile3dBehaviour.Coord(i, j)));
                    }
                }
            }
        }
    }

    /// Zeichnungs-Methode für einen RoomBehaviour-GameUnit an der angegebenen Position
    /// Parameter:
    /// `name`: Der Name des Room, optimalerweise der gesamte Name im Resource-Verzeichnis (siehe auch `RoomMetadata.name`)
    /// `position`: Die absolute Position (für RoomTreeNode-Raumzeichnungen ist es die untere, linke Position des Raumes)
    ///
    /// Return value: Ein wiedererlangbares, neu gezeichnetes RoomBehaviour-Objekt
    protected RoomBehaviour addRoom(string name, Vector3 position)
    {
        // name must be both a resource under "Prefabs/" and an exact key of
        // roomsMetadataDictionary. Otherwise the lookup below throws KeyNotFoundException.
        var godunit = SceneManager.Self.AddScenePrefab("Prefabs/" + name, position, Quaternion.identity);

        if (godunit == null)
        {
            // When the prefab or the component is missing, null is returned and the room is not
            // added to rooms.
            return null;
        }


        var roombeh = godunit.gameObject.GetComponentInChildren<RoomBehaviour>();

        if (roombeh == null)
        {
            return null;
        }


        roombeh.init(roomsMetadataDictionary[name]);

        rooms.Add(roombeh);

        return roombeh;
    }

    /// Setzt einen Türfüller an eine aktive Tür, die zu keinem Nachbarraum führt, und trennt die Navmesh-Verbindung dorthin
    /// Parameter:
    /// `room`: Die RoomBehaviour-Instanz der Raum, die die doorMetadata-Tür besitzt
    /// `doorMetadata`: Die Tür, an der der Füller platziert werden soll
    private void addDoorFiller(RoomBehaviour room, DoorMetadata doorMetadata)
    {
        string tileset = this.tileset;
        if (tileset == "*")
        {
            tileset = "dirt";
        }

        // Door offsets are relative to the room origin, the lower left corner.
        var position = room.gameObject.transform.position + doorMetadata.position;
        var direction = doorMetadata.direction;
        var doorFiller = new DoorFillerTE("StaticObjects/Doors/" + tileset + "_doorFiller", position, direction);
        // Closes the opening in the navmesh a frame later, on each side of the centre. The cell
        // half a unit back from the door along -direction is removed, and the cell one unit
        // further back loses its edge to it.
        Easing.easeNextFrame(string.Empty, (es) =>
        {
            var filler = (DoorFillerTE)es.param;
            var navmesh = BelnoTec.Pathfind.NavMesh.Navmesh.GetRootNavMesh(null);

            foreach (int i in new int[] { -1, 1 })
            {
                Vector3 innerLevelPos = filler.position - filler.direction * 0.5f - Quaternion.Euler(0, 90, 0) * filler.direction * 0.5f * i - Vector3.up * 0 /* TILE_HEIGHT */;
                Vector3 outerLevelPos = filler.position - filler.direction * 1.5f - Quaternion.Euler(0, 90, 0) * filler.direction * 0.5f * i - Vector3.up * 0 /* TILE_HEIGHT */;

                Navmesh.Key innerLevelKey = navmesh.getKey(innerLevelPos);
                if (navmesh.cells.ContainsKey(innerLevelKey))
                    navmesh.cells.Remove(innerLevelKey);

                Navmesh.Key outerLevelKey = navmesh.getKey(outerLevelPos);
                if (navmesh.cells.ContainsKey(outerLevelKey))
                    navmesh.cells[outerLevelKey].Remove(innerLevelKey);


                // The same edge is also removed at the ground-snapped key, in case snapping lands
                // on a different cell. The root navmesh must be a Tilemap3dNavmesh, or the cast
                // throws InvalidCastException.
                outerLevelKey = ((Tilemap3dNavmesh)navmesh).snapToGround(navmesh.getKey(outerLevelPos));
                if (navmesh.cells.ContainsKey(outerLevelKey))
                    navmesh.cells[outerLevelKey].Remove(innerLevelKey);

            }
        }).param = doorFiller;
    }

    /// Zeichnet die Tür in einem Raum und setzt die Tür an die exiernen Türstelle des Raumes.
    /// Alle relevanten Metadaten der Räume werden gesetzt und die Tür wird angezendet, wenn sie existiert.
    /// Parameter:
    /// `room`: Die `RoomBehaviour`-Instanz des Raumes mit der `doorMetadata`-Tür
    /// `doorMetadata`: Die Tür, die in den `adiacentRoom`-Raum Führen soll - die Tür, die an der Position von `doorMetadata` gezeichnet werden soll.
    /// `adiacentRoom`: Die `RoomBehaviour`-Instanz des Raumes, in die die Tür `doorMetadata` Führen soll
    /// `doorToMainCourse`: Wenn TRUE, wird die Tür als Tür des Hauptgangs markiert
    protected DoorBehaviour addDoor(RoomBehaviour room, DoorMetadata doorMetadata, RoomBehaviour adiacentRoom = null, bool doorToMainCourse = true)
    {
        string tileset = this.tileset;
        if (tileset == "*")
        {
            tileset = "dirt";
        }

        // Created at the origin and positioned below.
        var gamePrefab = SceneManager.Self.AddGamePrefab(Resources.Load("StaticObjects/Doors/" + tileset + "_door"), Vector3.zero, Quaternion.identity, false);

        if (gamePrefab == null)
        {
            return null;
        }

        // Die Tür wird an die Position von `doorMetadata` im Raum `room` verschoben und ausgerichtet
        gamePrefab.transform.position = room.gameObject.transform.position + doorMetadata.position;
        // Forward becomes the door's outward direction, and the inner and outer cells in drawDoor
        // are measured along it.
        gamePrefab.transform.forward  = doorMetadata.direction;

        // Die an der Tür anliegende Raumüberreferenz erstellen
        var doorBehaviour = gamePrefab.GetComponent<DoorBehaviour>();
        if (doorBehaviour == null)
        {
            return null;
        }

        if (doorToMainCourse)
        {
            doorBehaviour.setMain();
        }

        // DoorBehaviour-Struct wird mit der Tür verknüpft, dass entsprechende Tür-Rauminformationen enthält.
        doorBehaviour.init(doorMetadata);

        // Zugehörigkeit zur Tür, Zielraum und dessen Zugehörigkeit
        room.links[doorMetadata.index].door = doorBehaviour;
        // links are indexed like metadata.doors, so doorMetadata.index names the same slot in
        // both.
        room.links[doorMetadata.index].room = adiacentRoom;
        doorBehaviour.rooms[0]              = room;

        // Wenn eine angrenzende Tür existiert, dann wird der Zielraum angegeben
        if (adiacentRoom != null)
        {
            DoorMetadata adiacentDoorMetadata = null;

            // Finde die angrenzende Tür im `adiacentRoom`-Raum
            Vector3 direction = gamePrefab.transform.position - adiacentRoom.transform.position;
            // Looks for a slot whose offset from the adjacent room's origin equals the door's
            // offset, using Unity's approximate Vector3 equality. For example, with u = unitSize,
            // room A at the origin, 3 units wide and 2 high, has top slot 4 at (1.5u,0,2u). Room B
            // placed at (0,0,2u) matches it with bottom slot 1 at (1.5u,0,0).
            for (int k = 0; k < adiacentRoom.metadata.doors.Length; k++)
            {
                if (direction == adiacentRoom.metadata.doors[k].position)
                {
                    adiacentDoorMetadata = adiacentRoom.metadata.doors[k];
                    break;
                }
            }

            // Without a match, the door keeps only rooms[0] and the adjacent room's links stay
            // unchanged. The door is still returned.
            if (adiacentDoorMetadata != null)
            {
                // Setze den Anfang/Ende Referznelink für die Tür und den Zielraum
                adiacentRoom.links[adiacentDoorMetadata.index].door = doorBehaviour;
                adiacentRoom.links[adiacentDoorMetadata.index].room = room;
                doorBehaviour.rooms[1] = adiacentRoom;
            }
            else
            {
                // Die Türen konnten nicht richtig abgeglichen werden - ROT
                Debug.LogError("CANT LINK FIND DOOR SLOT IN ADIACENT ROOM");
            }
        }

        return doorBehaviour;
    }

    /// Sucht einen zufälligen Raum für die angegebene Ziel-Roomtype
    /// Parameter:
     /// `type`: Der RoomType des Raumens
     ///
     /// Rückgabewert: Die RoomMetadata des ausgesuchten zufallsausgewählten Raumem
    public RoomMetadata getRandomRoomByType(RoomType type)
    {
        // Throws KeyNotFoundException when no room of this type was loaded. A list is only created
        // together with its first element, so the index is always valid.
        List<RoomMetadata> roomcollection = roomsByType[type];
        return roomcollection[Random.Range(0, roomcollection.Count)];
    }

    /// Sucht einen Raum anhand seines Namens (Groß-/Kleinschreibung wird ignoriert)
    /// Parameter:
     /// `roomName`: Der Name des Raumens
     ///
     /// Rückgabewert: Die RoomMetadata des Raumes oder null
    public RoomMetadata getRoomByType(string roomName)
    {
        if (roomsByName.ContainsKey(roomName.ToLower()))
            return roomsByName[roomName.ToLower()];
        return null;
    }

    /// Sucht einen zufälligen Raum anhand von Typ, Türrichtung, Türtyp und der Erzeugungsabhängigkeiten
    /// Parameter:
     /// `type`: Der RoomType des Raumens
     /// `dir`: Der DoorDirection des Raumens
     /// `typeOfDoor`: Der DoorType des Raumens
     /// `generatorMetainfo`: Die MetaInfos des Generator
     /// (optional) `force`: Die Abhängigkeitsregeln werden ignoriert, wenn `force` auf true steht
     ///
     /// Rückgabewert: Die RoomMetadata des ausgesuchten zufallsausgewählten Raumem
    public RoomMetadata getRandomRoomByType(RoomType type, DoorDirection dir, DoorType typeOfDoor, RoomTreeNode.LevelGeneratorMetainfo generatorMetainfo, bool force = false)
    {
        if (!roomsByDoor.ContainsKey(dir) || !roomsByDoor[dir].ContainsKey(type))
        {
            return null;
        }

        List<RoomMetadata> roomcollection = roomsByDoor[dir][type];
        List<RoomMetadata> possibleRooms = new List<RoomMetadata>();

        foreach (RoomMetadata metadata in roomcollection)
        {
            // haveDoorFor filters on door type. force skips only the canSpawn check, not the type
            // and direction filters.
            if (metadata.doorsByDirection[dir].haveDoorFor(typeOfDoor))
            {
                if (force || generatorMetainfo.canSpawn(metadata))
                {
                    possibleRooms.Add(metadata);
                }
            }
        }

        // Returns null when nothing matches. Otherwise it picks uniformly, with Random.Range
        // excluding Count.
        if (possibleRooms.Count == 0)
        {
            return null;
        }

        return possibleRooms[Random.Range(0, possibleRooms.Count)];
    }

    /// Sucht einen Raum anhand von Name, Türrichtung und der Erzeugungsabhängigkeiten
    /// Parameter:
    /// `roomName`: Der Name des Raumens
    /// `dir`: Der DoorDirection des Raumens
    /// `typeOfDoor`: Der DoorType des Raumens
    /// `generatorMetainfo`: Die MetaInfos des Generator
    /// (optional) `force`: Die Abhängigkeitsregeln werden ignoriert, wenn `force` auf true steht
    ///
    /// Rückgabewert: Die RoomMetadata des gefundenen Raumes oder null
    public RoomMetadata getRoomByType(string roomName, DoorDirection dir, DoorType typeOfDoor, RoomTreeNode.LevelGeneratorMetainfo generatorMetainfo, bool force = false)
    {
        // The lookup ignores case and returns the first room read under that normalized name for
        // this direction.
        if (!roomsByDoorName.ContainsKey(dir) || !roomsByDoorName[dir].ContainsKey(roomName.ToLower()))
        {
            return null;
        }

        RoomMetadata room = roomsByDoorName[dir][roomName.ToLower()];

        if (force || generatorMetainfo.canSpawn(room))
        {
            return room;
        }

        return null;
    }

    /// Generiert einen Levelbaum aus dem StartRaum
    /// Parameter:
    /// `mb`: MonoBehaivour, der die Co-Routime enthält
    /// `level`: Der LevelRoot, in den der Level generiert wird
    public abstract void generate(MonoBehaviour mb, LevelRoot level);
}
