/*
 * Represents one placed room in a generated level tree: its parent and children, metadata, world
 * position, and the doors and spawn points still free for the generator. Nested metainfo classes
 * throttle how often a room, and a room type, may spawn. Each counter starts at a per-type value,
 * and every updateSpawnCount lowers all counters by one. canSpawn allows a room only once both its
 * own counter and its type's counter reach zero. A child node copies its parent's counters, so
 * each branch keeps its own tally. Doors chosen for use leave the free lists and are recorded as
 * active doors to build.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class RoomTreeNode
{

	public class RoomGeneratorMetainfo
	{

		// counts
		public int startCount = 0;

		public int _repCounter = 0;

		// constraints
		public int repetitionCount = 2;

		// ratings
		public int spawnRating = 1;

		/// <summary>
		/// Rooms of the listed types start with a positive counter, which delays their first spawn;
		/// every other type starts at zero. After a spawn, resetCount sets the counter to
		/// repetitionCount instead. For example, a shop starts at 2 and resets to 1.
		/// </summary>
		public RoomGeneratorMetainfo (RoomMetadata rm = null)
		{
			if (rm != null) {
				switch (rm.type) {
				case RoomType.shop:
					startCount = 2;
					repetitionCount = 1;
					break;
				case RoomType.treasury:
					startCount = 3;
					repetitionCount = 1;
					break;
				case RoomType.challenge:
					startCount = 3;
					repetitionCount = 1;
					break;
				case RoomType.rest:
					startCount = 1;
					repetitionCount = 1;
					break;
				default:
					break;
				}
			}
			_repCounter = startCount;
		}

		public void resetCount()
		{
			_repCounter = repetitionCount;
		}

		public RoomGeneratorMetainfo clone()
		{
			return new RoomGeneratorMetainfo { _repCounter = this._repCounter, startCount = this.startCount, repetitionCount = this.repetitionCount, spawnRating = this.spawnRating };
		}
	}

	public class RoomTypeGeneratorMetainfo
	{

		// counts
		public int startCount = 0;
		public int repetitionCount = 0;
		public int spawnRating = 0;
		public int _repCounter = 0;
		
		public RoomTypeGeneratorMetainfo (RoomMetadata rm = null)
		{
			if (rm != null) {
				switch (rm.type) {
				case RoomType.shop:
					startCount = 2;
					repetitionCount = 2;
					break;
				case RoomType.treasury:
					startCount = 2;
					repetitionCount = 2;
					break;
				case RoomType.challenge:
					startCount = 2;
					repetitionCount = 2;
					break;
				case RoomType.rest:
					startCount = 1;
					repetitionCount = 2;
					break;
				default:
					break;
				}
			}
			_repCounter = startCount;
		}
		
		public void resetCount ()
		{
			_repCounter = repetitionCount;
		}
		
		public RoomTypeGeneratorMetainfo clone ()
		{
			return new RoomTypeGeneratorMetainfo { _repCounter = this._repCounter, startCount = this.startCount, repetitionCount = this.repetitionCount, spawnRating = this.spawnRating };
		}
	}

	public class LevelGeneratorMetainfo
	{
		public Dictionary<string, RoomGeneratorMetainfo> roomCounter = new Dictionary<string, RoomGeneratorMetainfo> ();
		public Dictionary<RoomType, RoomTypeGeneratorMetainfo> typeCounter = new Dictionary<RoomType, RoomTypeGeneratorMetainfo> ();

		public LevelGeneratorMetainfo ()
		{
			roomCounter = new Dictionary<string, RoomGeneratorMetainfo> ();
			typeCounter = new Dictionary<RoomType, RoomTypeGeneratorMetainfo> ();
		}

		/// <summary>
		/// Clones every per-room and per-type entry, so decrements made in a child node leave the
		/// parent's counters unchanged.
		/// </summary>
		public LevelGeneratorMetainfo clone ()
		{
			LevelGeneratorMetainfo res = new LevelGeneratorMetainfo ();
			foreach (string n in roomCounter.Keys) {
				res.roomCounter [n] = roomCounter [n].clone ();
			}
			foreach (RoomType n in typeCounter.Keys) {
				res.typeCounter [n] = typeCounter [n].clone ();
			}
			return res;
		}

		/// <summary>
		/// Creates missing entries on the first query, so a room seen for the first time starts
		/// from its type defaults. Example: the first shop seen gets a room counter of 2 and a type
		/// counter of 2, and it becomes spawnable after two updateSpawnCount calls bring both to 0.
		/// </summary>
		public bool canSpawn (RoomMetadata rm)
		{
			if (!roomCounter.ContainsKey (rm.name)) {
				roomCounter [rm.name] = new RoomGeneratorMetainfo (rm);
			}
			if (!typeCounter.ContainsKey (rm.type)) {
				typeCounter [rm.type] = new RoomTypeGeneratorMetainfo (rm);
			}
			if (typeCounter [rm.type]._repCounter <= 0 && roomCounter [rm.name]._repCounter <= 0)
				return true;
			return false;
		}

		/// <summary>
		/// Call after spawning rm: an existing entry is reset to its repetition count, while a
		/// missing one is created at its start count.
		/// </summary>
		public void resetSpawnCount (RoomMetadata rm)
		{
			if (!roomCounter.ContainsKey (rm.name)) {
				roomCounter [rm.name] = new RoomGeneratorMetainfo (rm);
			} else {
				roomCounter [rm.name].resetCount ();
			}
			if (!typeCounter.ContainsKey (rm.type)) {
				typeCounter [rm.type] = new RoomTypeGeneratorMetainfo (rm);
			} else {
				typeCounter [rm.type].resetCount ();
			}
		}

		/// <summary>
		/// Lowers every stored room and type counter by one with no lower bound, so counters keep
		/// going negative; canSpawn treats any value at or below zero as ready.
		/// </summary>
		public void updateSpawnCount ()
		{
			List<string> roomNames = new List<string> ();
			foreach (string n in roomCounter.Keys)
				roomNames.Add (n);
			foreach (string n in roomNames)
				roomCounter [n]._repCounter--;
			List<RoomType> roomTypes = new List<RoomType> ();
			foreach (RoomType n in typeCounter.Keys)
				roomTypes.Add (n);
			foreach (RoomType n in roomTypes)
				typeCounter [n]._repCounter--;
		}
	}

	public RoomTreeNode parent;
	public List<RoomTreeNode> children = new List<RoomTreeNode> ();

	public RoomMetadata room;
	public RoomBehaviour roomObject;

	public Vector3 startingPos;
	public DoorMetadata mainRouteDoorPrev;
	public DoorMetadata mainRouteDoorNext;
	public RoomTreeNode mainRouteNextNode;
	public RoomTreeNode mainRoutePrevNode;
	public int challengePoints;
	public int treasurePoints;
	public List<ActiveDoor> doorsToCreate = new List<ActiveDoor> ();
	public List<NPCController> npcInRoom = new List<NPCController> ();
	public List<GameUnit> objInRoom = new List<GameUnit> ();

	public LevelGeneratorMetainfo levelMetainfo = new LevelGeneratorMetainfo ();


	// Metadata container - used primarily for selecting objections, they are removed once used
	public DoorMetadataList availableDoors;
	public Dictionary<DoorDirection, DoorMetadataList> availableDoorByDirection;
	public List<EnemySpawnMetadata> availableEnemySpawns;
	public List<EnemySpawnMetadata> availableEnemySpawns_forced;
	public List<TreasureSpawnMetadata> availableTreasureSpawns;
	public List<TreasureSpawnMetadata> availableTreasureSpawns_forced;
	public List<GUSpawnMetadata> availableGUSpawns;
	public Rect boundings;



	// Constructors
	
	public RoomTreeNode (RoomMetadata roomToUse, RoomTreeNode parent = null)
	{
		room = roomToUse;
		// Builds fresh free-door and spawn lists from the room metadata. A root node keeps an
		// empty metainfo, while a child takes a copy of its parent's.
		buildAvailableDoorsList ();
		buildAvailableSpawnsLists ();
		if (parent != null) {
			levelMetainfo = parent.levelMetainfo.clone ();
		}
	}

	// Helpers - State Query


	public bool isTerminalRoom {
		get {
			// A room counts as terminal when no active door has been queued from it through
			// addActiveDoor.
			return !haveOutDoors ();
		}
	}

	// Helpers - Queries

	public DoorMetadata selectRandomFreeDoor (DoorType typeOfDoor, Vector3 preferredDir, int preferredCoef = 0)
	{
		if (!availableDoors.haveDoorFor (typeOfDoor))
			return null;
		DoorMetadata ret = availableDoors.getRandomFor (typeOfDoor, preferredDir, preferredCoef);
		return ret;
	}

	public bool haveFreeDoor (DoorType typeOfDoor)
	{
		return availableDoors.haveDoorFor (typeOfDoor);
	}

	public DoorMetadata selectRandomFreeDoor (DoorDirection dir, DoorType typeOfDoor)
	{
		// Needs an entry for dir, which the overload of haveFreeDoor below checks first;
		// Vector3.left is passed as the preferred direction.
		DoorMetadataList list = availableDoorByDirection [dir];
		return list.getRandomFor (typeOfDoor, Vector3.left);
	}

	public bool haveFreeDoor (DoorDirection dir, DoorType typeOfDoor)
	{
		if (!availableDoorByDirection.ContainsKey (dir))
			return false;
		return availableDoorByDirection [dir].haveDoorFor (typeOfDoor);
	}

	// Initialization

	public void setPosition (RoomTreeNode parentNode, DoorMetadata doorToMatch, DoorMetadata matchingDoor)
	{
		// Lines the two doors up: the child origin is the parent origin plus the parent door
		// offset minus the child door offset. Example: a parent at (10,0,0) with a door at (5,0,2)
		// and a matching door at (0,0,2) puts the child at (15,0,0). The 2D bounds use x and z.
		startingPos = parentNode.startingPos + doorToMatch.position - matchingDoor.position;
		boundings = new Rect (startingPos.x, startingPos.z, room.width, room.height);
	}

	public void setPosition (Vector3 position)
	{
		startingPos = position;
		boundings = new Rect (startingPos.x, startingPos.z, room.width, room.height);
	}

	public void buildAvailableDoorsList ()
	{
		availableDoors = new DoorMetadataList ();
		availableDoorByDirection = new Dictionary<DoorDirection, DoorMetadataList> ();
		// Only active doors go into the flat list; the per-direction lists are rebuilt as new
		// lists from the room's own grouping.
		for (int i = 0; i < room.doors.Length; ++i) {
			if (!room.doors [i].active) {
				continue;
			}
			availableDoors.addDoor (room.doors [i]);
		}
		foreach (KeyValuePair<DoorDirection, DoorMetadataList> kv in room.doorsByDirection) {
			if (!availableDoorByDirection.ContainsKey (kv.Key))
				availableDoorByDirection [kv.Key] = new DoorMetadataList ();
			foreach (DoorMetadata dm in kv.Value.allDoors)
				availableDoorByDirection [kv.Key].addDoor (dm);
		}
	}

	public void buildAvailableSpawnsLists ()
	{
		availableGUSpawns = new List<GUSpawnMetadata> ();
		foreach (GUSpawnMetadata spawn in room.gameUnitSpawns)
			availableGUSpawns.Add (spawn);
	}

	// Helpers - Builder
	public void useDoor (DoorMetadata door)
	{
		// Removes the door from both the flat list and its direction list, so neither kind of
		// query can return it again.
		availableDoors.removeDoor (door);
		availableDoorByDirection [door.directionSymbolic].removeDoor (door);
	}
	
	public void useEnemySpawn (EnemySpawnMetadata en)
	{
		availableEnemySpawns.Remove (en);
	}
	
	public void useTreasureSpawn (TreasureSpawnMetadata tr)
	{
		availableTreasureSpawns.Remove (tr);
	}

	public EnemySpawnMetadata getRandomEnemySpawn ()
	{
		// Returns null on an empty list; otherwise it picks uniformly, since the int Range
		// excludes its upper bound.
		if (availableEnemySpawns.Count == 0)
			return null;
		return availableEnemySpawns [UnityEngine.Random.Range (0, availableEnemySpawns.Count)];
	}
	
	public TreasureSpawnMetadata getRandomTreasureSpawn ()
	{
		if (availableTreasureSpawns.Count == 0)
			return null;
		return availableTreasureSpawns [UnityEngine.Random.Range (0, availableTreasureSpawns.Count)];
	}
	
	public void addActiveDoor (RoomTreeNode _targetRoom, DoorMetadata _targetDoor, bool _doorToMain)
	{
		doorsToCreate.Add (new ActiveDoor ()
		{targetRoom = _targetRoom,
			doorToCreate = _targetDoor,
			doorToMainCourse = _doorToMain});
	}

	public bool haveOutDoors ()
	{
		return doorsToCreate.Count != 0;
	}

	/// <summary>
	/// Removes only the first queued door leading to _targetRoom, matched by reference, and returns
	/// its door metadata, or null when none matches.
	/// </summary>
	public DoorMetadata removeActiveDoor (RoomTreeNode _targetRoom)
	{
		ActiveDoor tmp = null;
		foreach (ActiveDoor door in doorsToCreate) {
			if (_targetRoom == door.targetRoom) {
				tmp = door;
				break;
			}
		}
		if (tmp != null) {
			doorsToCreate.Remove (tmp);
		} else {
			return null;
		}
		return tmp.doorToCreate;
	}
}
