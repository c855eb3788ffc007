/*
 * Drives level generation when the scene loads, unless an editor GUI is present or the game runs
 * as a network client. It builds a ChallengeGenerator from the active level's configuration and
 * lets a LevelRoot lay out the room tree. It then draws the level in a coroutine tied to a scene
 * loading process and fills a minimap when drawing ends. It also registers a "levelinfo" console
 * command that reports the generated courses.
 */
using UnityEngine;

using SCMLevelGenerator;

public class LevelGeneratorBehaviour : MonoBehaviour
{

    private ChallengeGenerator generator;
    private LevelRoot level;

    private Minimap minimap;

    private static LevelGeneratorBehaviour _self;

    public static LevelGeneratorBehaviour Self
    {
        get { return _self; }
    }

    bool generateFillers = true;

    void Awake()
    {
        _self = this;
    }

    /// <summary>
    /// In editor or client mode the component disables itself, so level, minimap and the console
    /// command are never created.
    /// </summary>
    void OnSceneLoaded()
    {
        if (EditorGui.Self != null)
        {
            enabled = false;
            return;
        }

        if (NetworkGame.mode == NetworkGame.Mode.client)
        {
            enabled = false;
            return;
        }


        generate();
        registerConsoleCommands();

    }

    /// <summary>
    /// The minimap has its own GameObject from Minimap.create, so it is destroyed together with
    /// this component.
    /// </summary>
    void OnDestroy()
    {
        _self = null;
        if (minimap != null)
        {
            Destroy(minimap.gameObject);
        }
    }

    /// <summary>
    /// Order matters: tileset metadata and configuration are applied before LevelRoot.generateWith
    /// runs, and Random is reseeded from the tick count first so the logged seed identifies this
    /// run.
    /// </summary>
    private void generate()
    {

        var scl = BelsalorGameplay.Self.activeLevel.levelConfiguration;

        generator = new ChallengeGenerator(this);

        if (generator == null)
        {
            Debug.LogError("GENERATOR IS NULL, cant generate level");
            return;
        }

        generator.loadMetadata(scl.tileset);

        Random.seed = System.Environment.TickCount;
        Debug.Log("Seed: " + Random.seed);


        generator.setGeneratorConfiguration(scl);


        level = new LevelRoot();
        level.generateWith(this, generator);

        minimap = Minimap.create();

        // drawLevel receives the loading process so scene loading can track the coroutine; the
        // callback runs after drawing, once room objects exist for the minimap and the optional
        // tile tree.
        SceneManager.LoadingProcess lp = new SceneManager.LoadingProcess();
        SceneManager.Self.registerLoadingProcess(lp);

        StartCoroutine(
            generator.drawLevel(level.start, generateFillers, delegate ()
            {
                buildMinimap();
                if (TileMap3dManager.Self.useTilePooler)
                {
                    TileMap3dManager.Self.generateTree();
                }
            }, 0.1f, lp)
        );
    }

    private void buildMinimap()
    {
        foreach (var node in level.allRooms)
        {
            minimap.addRoom(node.roomObject);

        }
    }

    /// <summary>
    /// Tests the XZ projection against each room's bounds and returns the first match or null; (5,
    /// 2, -3) is tested as (5, -3).
    /// </summary>
    public RoomTreeNode getNodeAtCoords(Vector3 coords)
    {
        Vector2 pos = new Vector2(coords.x, coords.z);

        foreach (var node in level.allRooms)
        {
            if (node.boundings.Contains(pos)) { return node; }
        }
        return null;
    }

    private void registerConsoleCommands()
    {
        // The command word counts as the first entry, so "levelinfo courses list" has length 3;
        // shorter input prints usage or an error, and any second word but "courses" does nothing.
        Console.registerCommand("levelinfo", delegate (string command, string param, string[] parArray)
        {
            if (parArray.Length == 1)
            {
                Console.log("levelinfo [courses(list|<coursename>)]");
                return;
            }
            else if (parArray.Length == 2)
            {
                Console.log("Wrong format for " + param);
                return;
            }


            if (parArray[1] == "courses")
            {
                switch (parArray[2])
                {
                    case "list":
                        //show list of generated courses
                        displayCoursesInfo();
                        break;
                    default:
                        displaySpecificCourse(parArray[2]);
                        break;
                }
            }
        }, "levelinfo [courses(list|<coursename>)]");
    }

    private void displayCoursesInfo()
    {
        Console.title("Level Generator: courses");
        Console.log("Level number: " + BelsalorGameplay.Self.activeLevel.levelNumber);
        Console.log("Side number: " + BelsalorGameplay.Self.activeLevel.levelConfiguration.secondaryNumber.ToString());
        Console.log("Side len: " + BelsalorGameplay.Self.activeLevel.levelConfiguration.secondaryLen.ToString());


        Console.log(string.Format("{0,-20}{1,-20}", "Course name", "Room count"));

        foreach (var course in level.courses)
        {
            Console.log(string.Format("{0,-20}{1,-20}", course.Key, course.Value.Count));
        }
    }

    /// <summary>
    /// The seed prints even for an unknown course name; the Treasures column counts each room's
    /// objInRoom, filled by the unit spawning.
    /// </summary>
    private void displaySpecificCourse(string name)
    {
        Console.title("Level Generator: course " + name);

        Console.log("Seed: " + level.lastSeed);

        if (!level.courses.ContainsKey(name))
        {
            Console.log("Course not found in current level");
            return;
        }

        Console.log(string.Format("{0,-30}{1,8}{2,8}{3,8}{4,8}", "Room", "CP", "NPC", "TP", "Treasures"));

        foreach (var node in level.courses[name])
        {
            Console.log(string.Format("{0,-30}{1,8}{2,8}{3,8}{4,8}",
                node.room.name,
                node.challengePoints,
                node.npcInRoom.Count,
                node.treasurePoints,
                node.objInRoom.Count));
        }
    }
}
