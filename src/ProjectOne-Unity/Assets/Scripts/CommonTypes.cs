/*
 * Shared enums and delegates used across the game and its editor tools. They cover gameplay state,
 * damage, traps, easing, level-editor blocks, save data and input binding. Several enums give
 * explicit numbers, which matter wherever values are stored or compared. A few enums declare
 * aliases that share one value.
 */
using UnityEngine;

public delegate void sequenceDelegate();
public delegate void sequenceEndReached();

/// <summary>
/// X, Y and Z are 0, 1 and 2, which matches Vector3 indexing.
/// </summary>
public enum Axis { X = 0, Y, Z};


public enum ConsoleLogLevel { Error, Warning, Info, DebugMessage }
public enum ShakeClass { Normal, Minor, Buzz, Huge};
public enum SCMPlayerState { none, spawning, playing, stunned, stunrecover, dying, ghost, respawnwait, action };

public enum CurrencyType { Money, ShopPoints};

public enum BeliefTreeState { Unknown, Known};
public enum DoorDirection {up, down, left, right};
/// <summary>
/// DoorType starts at 1, so doorOut is 2 and a default value of 0 matches neither name.
/// </summary>
public enum DoorType {doorIn=1, doorOut};

/// <summary>
/// Coin is an alias of Coins, so both names parse to the same value, 0.
/// </summary>
public enum ResourceType {Coins, DogCookies, Coin = Coins};

public enum GameInterfaceTypes { Inventory = 0, Map, Beliefs, Journal, Null };

public enum LESocketType { Multiple=0, Single=1};
public enum LESocketMode { In=0, Out=1, InOut=2};

/// <summary>
/// RoomType values are spaced by ten, with nonSpawn at 400. Since normal starts at 1, a default
/// RoomType of 0 matches no name.
/// </summary>
public enum RoomType {normal = 1, spawn = 10, boss = 20, rest = 30, shop = 40, challenge = 50, treasury = 60, exit = 70, nonSpawn = 400};

public enum PerkMode { oneShot, permanent, timed};
public enum RotationType { original, identity, zReverse };

public enum EasingType {Custom,
        CustomAnimationCurve,
        SplinePath,
        Linear,
        InOutCubic,
        InOutQuintic,
        InQuintic,
        InQuartic,
        InCubic,
        InQuadratic,
        OutQuintic,
        OutQuartic,
        OutCubic,
        OutInCubic,
        OutInQuartic,
        BackInCubic,
        BackInQuartic,
        OutBackCubic,
        OutBackQuartic,
        OutElasticSmall,
        OutElasticBig,        
        InElasticSmall,
        InElasticBig   
    }; 

public enum EasingLoopType {None=0, Loop=1, PingPong=2 };

/// <summary>
/// DamageOutcome numbers run from 0 to 10 in declared order, so reordering members would change any
/// stored or compared values.
/// </summary>
public enum DamageOutcome { Absorbed = 0, Avoided=1, Dodged=2, CriticalHit=3, Hit = 4, CriticalKilled = 5, Killed=6, Error = 7, ExternalDeny = 8, MustBeManaged=9, Immune=10};
public enum DamageDealerTypes { Throwable = 0, Explosion = 1, Bullet = 2, Trap = 3, Logic=4, Self=5, AreaEffect=6, FloorLiquid = 7, Slam = 8, TickingOverTime=9 };

public enum AudioCategory { SFX, MUSIC};

public enum DialogBoxAlign {left, right};
public enum TrapState { Ready, Triggered, Active, Reloading, GettingReady, Exhausted};
public enum GroundTrapType { Triggered, Timed };
/// <summary>
/// Damage is an alias of Ticking, so both are 0.
/// </summary>
public enum AreaTrapType { Ticking, OnEnter, Damage = Ticking };
public enum MasterTag { npc, equipment, throwable, doorMechanism};

public enum ThrowTypes { Frontal, FrontalShuriken, Parabolic, Boomerang };
public enum ThrowDragTypes {Medium, Light, Heavy, Inelastic }; 

public enum StringSetup { NoChange, ToUpper, ToLower};
/// <summary>
/// Every GestureType value other than None is a distinct power of two, so several gestures can be
/// combined in one value with bitwise OR, for example Tap | Hold is 10.
/// </summary>
public enum GestureType {None = 0, Begin = 1, Tap = 2, DoubleTap = 4, Hold = 8, HorizontalDrag = 16, VerticalDrag = 32, FreeDrag = 64, Pinch = 128, Flick = 256, DragComplete = 512, PinchComplete = 1024, MouseWheel = 2048};


public enum StatType {normal, rebase, /*math*/ add, multiply, replace};
public enum LogMode {info, debug, warning, error};


public enum ObjectState {idle, flying, dropping, picked, locked, drowning};


public enum LOSMaterialType { prison, temple, trench, submarine, genericWall, fullSlide};
public enum RenderTimerType { UnityUpdate, EvilGameplay, EvilInterface };

public delegate void EvilFileBrowserDelegate(string path);
public enum EvilFileBrowserMode { openFile, newFile, selectFolder };

public delegate void ResourceSelectorDelegate(string selected);
public delegate void selecNameDelegate(string name, object param);

public enum editorPrefabType { GameUnit, GamePrefab, ScenePrefab };
public enum SceneObjectType { GameUnit, GamePrefab };

public enum LEActionQueueType { Activate, Deactivate, Message };
[System.Serializable]
public enum LEBlockPropertyType { PTFloat, PTString, PTBool, PTInt, PTVector3, PTMethod, PTCatalog, PTGameUnit };
public enum LEEditorState { idle, waitingForInputSlot, waitingForOutputSlot, waitingForVariableSlot, waitingForPropertySlot, waitingForInOutSlot };

public enum ProbeMode { InputProbe, OutputProbe };
public enum setsExtractMode { AND, OR };

[System.Serializable]
public enum SavedataPropertyType { Float, String, Bool, Int, Vector3, ByteData };

public delegate void BindingInvalidKey(KeyCode key);
public delegate bool BindingLearningPass(LearningPassDescriptor pass, InputEntry binding);
public delegate void keyEnumerationDelegate(string id, InputEntry entry);

public enum InputType { Button, Axis, Progressive };
public enum LearnDevice { keyboard, controller, none };
public enum LearningPass { idle, learnKey, learnControllerButton, learnAxis, learnProgressive, learningEnded, learningAborted };

/// <summary>
/// After None, JoyAxis lists ten axes for each of four joysticks, so JoyNAxisM equals (N-1)*10+M.
/// For example, Joy2Axis3 is 13, Joy4Axis10 is 40, and MouseScrollWheel follows at 41.
/// </summary>
public enum JoyAxis {None = 0,
        Joy1Axis1, Joy1Axis2, Joy1Axis3, Joy1Axis4, Joy1Axis5, Joy1Axis6, Joy1Axis7, Joy1Axis8, Joy1Axis9, Joy1Axis10,
        Joy2Axis1, Joy2Axis2, Joy2Axis3, Joy2Axis4, Joy2Axis5, Joy2Axis6, Joy2Axis7, Joy2Axis8, Joy2Axis9, Joy2Axis10,
        Joy3Axis1, Joy3Axis2, Joy3Axis3, Joy3Axis4, Joy3Axis5, Joy3Axis6, Joy3Axis7, Joy3Axis8, Joy3Axis9, Joy3Axis10,
        Joy4Axis1, Joy4Axis2, Joy4Axis3, Joy4Axis4, Joy4Axis5, Joy4Axis6, Joy4Axis7, Joy4Axis8, Joy4Axis9, Joy4Axis10,
        MouseScrollWheel
    };
