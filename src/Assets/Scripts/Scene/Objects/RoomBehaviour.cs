/*
 * Tracks the contents of one dungeon room and its opening state. Characters, object behaviours,
 * door mechanisms, interest points and bosses register themselves. While the room is closed,
 * registered characters keep fog of war and registered behaviours stay disabled; open reveals fog,
 * minimap and behaviours in one step. Update rebuilds the fog once at play start and sends
 * ROOM_IS_CLEAR to the room's logic units once no living NPC remains. While the room is open, it
 * averages the door mechanism states to drive the closed doors. Defeating every registered boss
 * completes the room, which opens all linked doors.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomBehaviour : MonoBehaviour
{
    /// <summary>
    /// One entry per door in the room metadata; entries start with a null door and room, and loops
    /// over links skip null doors.
    /// </summary>
    public struct Link
    {
        public DoorBehaviour door;
        public RoomBehaviour room;
    }

    public static int unitSize = 6;
    public RoomBehaviour.Link[] links;

    public RoomMetadata metadata;

    public MinimapArea minimapRoom;

    private FogOfWarRenderer fogOfWar;

    List<CharacterController> characters = new List<CharacterController>();
    List<RoomObjectBehaviour> behaviours = new List<RoomObjectBehaviour>();
    List<DoorMechanism> doorMechanisms = new List<DoorMechanism>();
    List<InterestPointBehaviour> interestPoints = new List<InterestPointBehaviour>();
    public List<GameUnitConnector> roomLogics = new List<GameUnitConnector>();
    public List<Transform> npcSpawnPoints = new List<Transform>();
    public List<Transform> objectSpawnPoints = new List<Transform>();
    List<BossEncounterBehaviour> bosses = new List<BossEncounterBehaviour>();

    GameUnitConnector roomConnector;
    /// <summary>
    /// Set once the one-time fog rebuild has run, outside the editor or in editor play mode.
    /// </summary>
    bool _init = false;
    /// <summary>
    /// Latches true once no living NPC is found, so ROOM_IS_CLEAR is sent only once.
    /// </summary>
    bool isClear = false;

    /// <summary>
    /// Average of the previous frame, compared to shake the camera only while mechanisms are
    /// changing.
    /// </summary>
    float lastAverageMechanismState;


    /// <summary>
    /// Resets the open flag so a reused room starts closed again.
    /// </summary>
    void onObjectActivated()
    {
        _isOpen = false;
    }

    /// <summary>
    /// A character's fog matches the room's state when it registers; open later clears fog for
    /// every registered character. A character carrying a boss encounter is also registered as a
    /// boss.
    /// </summary>
    public void registerCharacter(CharacterController character)
    {
        characters.Add(character);

        if (!isOpen)
        {
            character.enableFogOfWar();
        }
        else
        {
            character.disableFogOfWar();
        }

        if (character.bossEncounterBehaviour != null)
        {
            registerBoss(character.bossEncounterBehaviour);//registramo il boss
        }
    }

    public void registerObjectBehaviour(RoomObjectBehaviour behaviour)
    {
        behaviours.Add(behaviour);
        // Behaviours registered in a closed room stay disabled until open enables them.
        if (!isOpen)
        {
            behaviour.enabled = false; //disattivati
        }
    }

    public void registerDoorMechanism(DoorMechanism mechanism)
    {
        doorMechanisms.Add(mechanism);
        mechanism.minimapMechanism = MinimapDoorMechanism.create(mechanism);
    }

    public void registerObject(GameObject oc)
    {
        // The room is passed to any joinRoom receiver; objects without one are ignored.
        oc.SendMessage("joinRoom", this, SendMessageOptions.DontRequireReceiver);
    }

    private bool _isOpen = false;
    public bool isOpen
    {
        get
        {
            return _isOpen;
        }
    }

    public void registerInterestPoint(InterestPointBehaviour interestPoint)
    {
        interestPoints.Add(interestPoint);
    }
    /// <summary>
    /// Matches by substring, so "chest" matches a tag of "chest_big". Picks one match at random and
    /// returns null when none match.
    /// </summary>
    public InterestPointBehaviour getInterestPoint(string tag)
    {
        List<InterestPointBehaviour> selectedInterestPoints = new List<InterestPointBehaviour>();
        foreach (InterestPointBehaviour ipb in interestPoints)
        {
            if (ipb.tag.Contains(tag))
            {
                selectedInterestPoints.Add(ipb);
            }
        }

        if (selectedInterestPoints.Count == 0)
        {
            return null;
        }
        else
        {
            return selectedInterestPoints[Random.Range(0, selectedInterestPoints.Count)];
        }
    }

    /// <summary>
    /// Must run before Start and Update, which read metadata and links.
    /// </summary>
    public void init(RoomMetadata meta)
    {
        metadata = meta;
        links = new Link[metadata.doors.Length];
    }

    public void closeAndLockDoors()
    {
        foreach (Link link in links)
        {
            if (link.door != null)
            {
                link.door.closeAndLock();
            }
        }
    }

    void Awake()
    {
        fogOfWar = GetComponent<FogOfWarRenderer>();

    }

    void Start()
    {
        if (transform.parent != null)
        {
            roomConnector = transform.parent.GetComponent<GameUnitConnector>();
            if (metadata.isStartingRoom)
            {
                for (int i = 0; i < GamePlayManager.Self.playerSpawns.Length; i++)
                {
                    // In the starting room, each player spawn name gets the room unit's ID as a
                    // prefix; ID "R1" and spawn "A" become "R1.A".
                    string newIdentifier = roomConnector.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString + "." + GamePlayManager.Self.playerSpawns[i];
                    GamePlayManager.Self.playerSpawns[i] = newIdentifier;
                }
            }

        }

        if (transform.parent != null)
        {
            // Every logic-engine dummy under the room's parent becomes a recipient of the
            // ROOM_IS_CLEAR message.
            LogicEngineDummyBehaviour[] dummies = transform.parent.GetComponentsInChildren<LogicEngineDummyBehaviour>();
            for (int i = 0; i < dummies.Length; i++)
            {
                roomLogics.Add(dummies[i].GetComponent<GameUnitConnector>());
            }
        }
    }

    void Update()
    {
        if (!_init)
        {
            if (EditorGui.Self == null || EditorGui.Self.playMode())
            {
                _init = true;
                List<Vector2> dirtyTiles = new List<Vector2>();
                for (int i = 0; i < metadata.width; i++)
                {
                    for (int j = 0; j < metadata.height; j++)
                    {
                        // Scans width by height tiles from the floored room origin and records
                        // local coordinates (i, j) that hold tiles. A room at x 12.7 starts at
                        // column 12, and that tile is recorded as (0, 0).
                        List<TileMap3dManager.Tile> tiles = TileMap3dManager.Self.getTiles(Mathf.FloorToInt(transform.position.x) + i, Mathf.FloorToInt(transform.position.z) + j);
                        if (tiles != null)
                        {
                            if (tiles.Count > 0)
                            {
                                dirtyTiles.Add(new Vector2(i, j));
                            }
                        }
                    }
                }

                fogOfWar.rebuild(dirtyTiles.ToArray());
                dirtyTiles.Clear();
            }
        }

        if (!isClear)
        {
            // Only living NPCs count, so an empty character list counts as clear on the first
            // frame it is checked.
            bool thereIsMobs = false;
            foreach (CharacterController cc in characters)
            {

                if (cc is NPCController && !((NPCController)cc).isDead())
                {
                    thereIsMobs = true;
                    break;
                }

            }

            if (!thereIsMobs)
            {
                isClear = true;
                foreach (GameUnitConnector logicunit in roomLogics)
                {
                    MessageDispatcher.Self.sendMessage(roomConnector.gameUnit.getID(), logicunit.gameUnit.getID(), "ROOM_IS_CLEAR", string.Empty);
                }

            }
        }

        if (isOpen)
        {
            float averageMechanismState = 0f;
            foreach (DoorMechanism dm in doorMechanisms)
            {
                // Each clamped state contributes 1/count; two mechanisms at 1 and 0.5 give 0.75.
                // With no mechanisms the average stays 0.
                averageMechanismState += (Mathf.Clamp01(dm.stateI)*(1f/doorMechanisms.Count));
            }

            // Reaches exactly 1 only when every mechanism is fully on, which tells each mechanism
            // that its door is open.
            if (averageMechanismState == 1f)
            {
                foreach (DoorMechanism dm in doorMechanisms)
                {
                    dm.doorIsOpen();
                }
            }

            if (links != null)
            {
                bool anyDoorClosed = false;
                foreach (RoomBehaviour.Link link in links)
                {
                    if (link.door != null)
                    {
                        // Every closed door receives the averaged state each frame, so its opening
                        // follows the mechanisms.
                        if (!link.door.getIsOpen())
                        {
                            anyDoorClosed = true;
                            link.door.setOpeningState(this, averageMechanismState);
                        }
                    }
                }

                // Shakes only while the average changes and at least one door is still closed.
                if (averageMechanismState != lastAverageMechanismState && anyDoorClosed)
                {
                    CameraController.Self.shakeCamera(0.1f, ShakeClass.Buzz);
                }
            }

            lastAverageMechanismState = averageMechanismState;
        }


    }

    /// <summary>
    /// Calling it again does nothing; the sound is skipped during loading.
    /// </summary>
    public void open()
    {
        if (_isOpen)
        {
            return;
        }

        if (!GamePlayManager.loading)
        {
            EvilAudioManager.Self.PlaySFX("GLOBAL", "openDoor", EvilAudioManager.LoopType.NoLoop);
        }

        _isOpen = true;

        fogOfWar.hide();
        if (minimapRoom != null) minimapRoom.show();

        foreach (DoorMechanism dm in doorMechanisms)
        {
            dm.minimapMechanism.show();
        }

        foreach (CharacterController character in characters)
        {
            character.disableFogOfWar();
        }
        foreach (MonoBehaviour mb in behaviours)
        {
            mb.enabled = true;
        }
    }

    public void registerBoss(BossEncounterBehaviour boss)
    {
        if (!bosses.Contains(boss))
        {
            bosses.Add(boss);
        }
    }
    public void bossDefeated(BossEncounterBehaviour boss)
    {
        // Ignored after completion. Removing the last registered boss completes the room.
        if (isRoomCompleted) return;
        bosses.Remove(boss);
        if (bosses.Count == 0)
        {
            roomCompleted();

        }
        
    }

    public void roomCompleted()
    {
        // Runs once; later calls, whether from bossDefeated or elsewhere, return early. Completion
        // clears any remaining bosses, opens every linked door and notifies every registered
        // behaviour.
        if (isRoomCompleted) return;
        isRoomCompleted = true;
        if (bosses.Count != 0) bosses.Clear();

        foreach (Link l in links)
        {
            if (l.door != null)
            {
                l.door.openDoor(null);
            }
        }

        foreach (RoomObjectBehaviour rob in behaviours)
        {
            rob.onRoomCompleted();
        }
    }
    bool isRoomCompleted = false;
}
