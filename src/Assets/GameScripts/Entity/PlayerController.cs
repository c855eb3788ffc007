/*
 * Drives a player's character each frame from its own input, on top of the shared character logic.
 * `_Update` always runs the grace period and the vibration decay; after that a dead or warped
 * player does nothing, a stunned one only counts down its stun, and otherwise the input is read,
 * the active actions run, a pending throw is released and movement and animations are applied.
 * `dead`, `stunned` and `warpMode` gate that path. `die`, `_stun`, `_unstun` and `respawn` move
 * the player between these states and switch the collider's layer to match. The static
 * `currentlyOpenInterface` is shared by all players: only one interface is open at a time, and
 * only its owner's input closes or cycles it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

// The character of a player: what NPCController is to the enemies, driven by the player's input profile (the
// Rewired player of its PlayerEntity) instead of a logic. Moves through its motor, aims with the mouse or the
// right stick, picks up, throws and eats objects, uses the handheld item and its super action, opens the game
// interfaces, and dies and respawns as the gameplay decides.
[LogicEngineClass]
public class PlayerController : CharacterController
{
    // How the movement input becomes motion: walking by default, a kart with SetMotorBehaviour
    public class CharacterMotor
    {
        /// <summary>
        /// Set by the constructor that takes the player; a motor made with the parameterless
        /// constructor has none.
        /// </summary>
        protected PlayerController playerController;

        public CharacterMotor()
        {
        }

        public CharacterMotor(PlayerController pc)
        {
            playerController = pc;
        }

        /// <summary>
        /// input is the movement read in handleInput: x and z on the ground plane, at most length
        /// 1. It only arrives when no active action locks movement.
        /// </summary>
        public virtual void handleControls(Vector3 input)
        {
            playerController.move(input.x, input.z);
        }

        public virtual void update()
        {
        }

        /// <summary>
        /// Called on every body contact with another character, before the active actions hear of
        /// it.
        /// </summary>
        public virtual void onCollision()
        {
        }
    }

    // The coins (salami) and dog cookies the team holds are the profile's
    public static int globalSalami
    {
        // No cached copy: every read and write goes straight to the profile savegame.
        get { return TorletraProfileSavegame.getProfileSalami(); }
        set { TorletraProfileSavegame.setProfileSalami(value); }
    }

    public static int globalDogCoins
    {
        get { return TorletraProfileSavegame.getDogCoins(); }
        set { TorletraProfileSavegame.setDogCoins(value); }
    }
    /// <summary>
    /// Shared by every player, so while one interface is open no player can open another. Its
    /// ownerPlayerEntity decides whose input may close or cycle it.
    /// </summary>
    public static GameInterface currentlyOpenInterface;
    /// <summary>
    /// Remembered between openings: holding "Open Interface" reopens this one, and cycling moves it
    /// on.
    /// </summary>
    public static GameInterfaceTypes lastOpenedInterface = GameInterfaceTypes.Inventory;

    /// <summary>
    /// Assigned by create after AddComponent, so it is still null while Awake runs and is set by
    /// the time Start reads it.
    /// </summary>
    public GamePlayManager.PlayerEntity playerEntity;
    /// <summary>
    /// Indexes GamePlayManager's playerSpawns, clamped to its bounds. The screen shows it plus one.
    /// </summary>
    public int playerNumber;
    public string playerName;
    public CharacterMotor characterMotor;
    public CharacterActionEat eatActionHandler;
    public Action superActionHandler;
    public ThrowGizmoBehaviour throwMarkerBehaviour;
    public BaloonGui infoBaloon;
    public bool infiniteMana;
    /// <summary>
    /// Between 0 and 1. Damage raises it, and updateVibration lowers it by 2 per second, so 0.6
    /// fades out in 0.3 s.
    /// </summary>
    public float currentVibration;
    public float pickupRadius = 0.8f;
    /// <summary>
    /// Seconds the button must be held to open an interface when others are playing.
    /// </summary>
    public float interfaceOpeningTime = 1f;
    /// <summary>
    /// Seconds a dead player must wait before respawn succeeds.
    /// </summary>
    public float respawnWaitTime = 0.5f;
    public float respawnGraceTime = 2f;

    /// <summary>
    /// Horizontal vector from the player to the aimed spot. Its length, not only its direction,
    /// sets the throw distance.
    /// </summary>
    [HideInInspector]
    public Vector3 lastAimedDir;

    public event OnGenericCharacterEvent onSuperActionExecuted;
    public OnCharacterInitEvent onStartEnd;

    /// <summary>
    /// dead and stunned never hold together: die clears stunned, and _stun refuses a dead player.
    /// </summary>
    private bool dead;
    private bool stunned;
    private float deathTime;
    /// <summary>
    /// 0 means no grace period is running. Otherwise it is a time on timer 0.
    /// </summary>
    private float graceEndTime;
    private float lastGraceFlash;
    private bool warpMode;
    private List<Renderer> hiddenRenderers = new List<Renderer>();
    /// <summary>
    /// Fraction of the hold done, from 0 up to 1.
    /// </summary>
    private float interfaceOpening;
    /// <summary>
    /// Frame on which an interface was opened, so the press that opened it cannot also close it on
    /// that frame.
    /// </summary>
    private int interfaceOpenedFrame = -1;
    private bool throwPending;
    private float throwReleaseTime;
    /// <summary>
    /// World point fixed when the throw starts. startThrow aims from the player's position at
    /// release toward it.
    /// </summary>
    private Vector3 aimedSpot;

    public override bool isStunned() { return stunned; }
    public override bool isDead() { return dead; }

    public override bool canBePicked()
    {
        // Another character can pick up a stunned player (tryPickup checks this), but not one that
        // is already recovering.
        return stunned && !recovering;
    }

    public Player inputPlayer
    {
        // Null until playerEntity is set. The input handlers return early on null.
        get { return playerEntity == null ? null : playerEntity.playerRewiredInput; }
    }

    public bool isUsingKeyboard
    {
        get { return playerEntity != null && playerEntity.controllerType == ControllerType.Keyboard; }
    }

    public bool isUsingController
    {
        get { return playerEntity != null && playerEntity.controllerType == ControllerType.Joystick; }
    }

    /// <summary>
    /// The unit is made at the origin. firstSpawnOnFirstLevel or firstSpawnOnSecondLevel moves it
    /// to its spawn point.
    /// </summary>
    public static PlayerController create(string character, GamePlayManager.PlayerEntity playerEntity)
    {
        GameUnit gu = SceneManager.Self.AddGameUnit(character, Vector3.zero, Quaternion.identity);
        gu.gameObject.name = character; // its taunts are the character's (Baloon_<name>_Laugh<n>)
        PlayerController pc = gu.gameObject.AddComponent<PlayerController>();
        pc.playerEntity = playerEntity;
        return pc;
    }

    protected override void Awake()
    {
        // Set before base.Awake, so the base setup runs with the player type already in place.
        characterType = CharacterType.Player;
        base.Awake();
        characterPrefab.setShouldNotBeNpcMarker();
        characterMotor = new CharacterMotor(this);
        eatActionHandler = new CharacterActionEat();
    }

    void Start()
    {
        // init runs first so the actions set up below are initialised against a ready character.
        init();

        setupAction(eatActionHandler);
        superActionHandler = createSuperAction();
        setupAction(superActionHandler);

        if (characterPrefab.playerGizmos != null)
        {
            foreach (GenericGizmo gizmo in characterPrefab.playerGizmos.GetComponentsInChildren<GenericGizmo>(true))
                gizmo.setOwner(this);
            throwMarkerBehaviour = characterPrefab.playerGizmos.GetComponentInChildren<ThrowGizmoBehaviour>(true);
            if (throwMarkerBehaviour != null)
                throwMarkerBehaviour.hideMarker();
        }

        if (damageReceiver != null)
        {
            damageReceiver.onDamageBlink += (int amount, CharacterController trueDealer) =>
            {
                hitFlashCharacter();
                // Example: 20 damage against 100 max health adds 0.3 + 0.2 = 0.5; the sum never
                // goes above 1.
                currentVibration = Mathf.Clamp01(currentVibration + 0.3f + (float)amount / Mathf.Max(1, maxHealthPoints));
            };
            damageReceiver.onHealingBlink += (int amount, CharacterController trueDealer) => healFlashCharacter();
            damageReceiver.onFullDamageEffect += (int amount, float stopTimeInflicted, CharacterController trueDealer, bool isCriticalHit) =>
            {
                // A positive stopTime makes actionsBusy report busy, so button actions wait until
                // it runs out.
                stopTime = Mathf.Max(GameOptions.Self.minimumStopTime, stopTimeInflicted);
            };
        }

        characterPrefab.resetEffects();
        spawnEffects();

        // Called last, once actions, gizmos and effects are in place.
        if (onStartEnd != null)
            onStartEnd(this);
    }

    // The character's own super action (PlayerAction<Character>Super), else the placeholder one
    private Action createSuperAction()
    {
        // Takes the entity's selected character if it has one, else the unit's id. For a character
        // "Foo", the type looked up is "PlayerActionFooSuper"; the placeholder is used when no
        // such type resolves.
        string character = playerEntity != null && !playerEntity.selectedCharacter.IsNullOrEmpty() ? playerEntity.selectedCharacter : connector.gameUnit.gameUnitID;
        Type type = Type.GetType("PlayerAction" + character + "Super") ?? typeof(PlayerActionPlaceholderSuper);
        Action action = (Action)Activator.CreateInstance(type);
        // The ability's name and description are the player's name when one is set, else the
        // character upper-cased.
        string abilityId = playerName.IsNullOrEmpty() ? character.ToUpper() : playerName;
        action.abilityName = abilityId;
        action.abilityDescription = abilityId;
        return action;
    }

    // Actions clear their own busy flags as they end; an aborted or failed one is reset here
    private void setupAction(Action action)
    {
        action.initAction(this, false);
        action.onActionAborted = action.resetAction;
        action.onActionFailed = action.resetAction;
    }

    /// <summary>
    /// Read fresh on every call, so the handheld item's action counts only while one is set.
    /// </summary>
    private IEnumerable<Action> actions()
    {
        yield return eatActionHandler;
        if (superActionHandler != null)
            yield return superActionHandler;
        if (handheldItemActionHandler != null)
            yield return handheldItemActionHandler;
    }

    /// <summary>
    /// Busy while stopTime is positive or any active action's animation state is busy. Movement is
    /// locked if any active action locks it. Inactive actions count for neither.
    /// </summary>
    private bool actionsBusy(out bool movementLocked)
    {
        bool busy = stopTime > 0;
        movementLocked = false;
        foreach (Action action in actions())
        {
            if (!action.actionIsActive)
                continue;
            busy |= action.animStateBusy;
            movementLocked |= action.movementLocked;
        }
        return busy;
    }

    #region Spawn and death

    private Vector3 getSpawnPoint()
    {
        // Example: with 4 spawns, playerNumber 5 takes spawn index 3 and a negative number takes
        // index 0. A missing spawn logs an error and leaves the player where it is.
        string spawnId = GamePlayManager.Self.playerSpawns[Mathf.Clamp(playerNumber, 0, GamePlayManager.Self.playerSpawns.Length - 1)];
        GameUnitConnector spawn = SceneManager.Self.getRegisteredGameUnit(spawnId, "placeholder");
        if (spawn == null)
        {
            Debug.LogError("Player spawn point " + spawnId + " not found");
            return transform.position;
        }
        return spawn.transform.position;
    }

    public void firstSpawnOnFirstLevel()
    {
        transform.position = getSpawnPoint();
        // Only the first level refills health and mana.
        healthPoints = maxHealthPoints;
        manaPoints = maxManaPoints;
    }

    // Entering a deeper level: the player keeps what it had
    public void firstSpawnOnSecondLevel()
    {
        transform.position = getSpawnPoint();
    }

    public override void die(CharacterController trueDealer = null, bool denyPreDeath = false)
    {
        // A second call while dead does nothing.
        if (dead)
            return;

        // A carrier holding this player drops it first, then the player drops what it holds
        // itself, before any state changes.
        if (objectController != null && objectController.myPicker != null)
            objectController.myPicker.dropObject();

        dropObject();
        foreach (Action action in actions())
            action.resetAction();

        // The base is given no dealer; trueDealer only reaches the gameplay's playerDead.
        base.die(null, denyPreDeath);

        dead = true;
        stunned = false;
        deathTime = EvilTimer.time(0);
        if (characterPrefab.StunEffect != null)
            characterPrefab.StunEffect.SetActive(false);
        // On the debris layer the body falls outside tryPickup's pickable and character layers.
        if (characterPrefab.characterCollider != null)
            characterPrefab.characterCollider.gameObject.layer = GameOptions.debrisLayer;
        if (throwMarkerBehaviour != null)
            throwMarkerBehaviour.hideMarker();
        disableWrapWarning();
        animatorSetBool("swim", false);
        _isCharacterSwimming = false;
        fall();
        animatorSetBool("stunned", false);
        animatorSetBool("dead", true);
        deathEffects(false);

        if (CameraController.Self != null)
            CameraController.Self.playerDeathCameraGhosting(this);

        if (GamePlayManager.Self.getGameplay() != null)
            GamePlayManager.Self.getGameplay().playerDead(this, trueDealer);
    }

    public bool isInRespawnWaitRequence()
    {
        // True for respawnWaitTime seconds after death; with 0.5, a respawn 0.3 s after death
        // returns false.
        return dead && EvilTimer.time(0) < deathTime + respawnWaitTime;
    }

    // Brings the dead player back: beside the leading player (or where the leader was last), at its spawn point,
    // or where it fell. True once the player is back.
    public bool respawn(bool nearLeader, bool atSpawnPoint = false)
    {
        if (!dead)
            return true;
        if (isInRespawnWaitRequence())
            return false;

        // Stays where it fell unless one of the two options applies and is available.
        Vector3 position = transform.position;
        if (atSpawnPoint)
        {
            position = getSpawnPoint();
        }
        else if (nearLeader && BelsalorGameplay.Self != null)
        {
            PlayerController leader = BelsalorGameplay.Self.getLeaderPlayerPC();
            // A random offset within 0.3 units so the respawned player is not placed exactly on
            // the leader. The leader's last position is used when the leader is missing, dead or
            // this same player.
            Vector2 offset = UnityEngine.Random.insideUnitCircle * 0.3f;
            if (leader != null && leader != this && !leader.isDead())
                position = leader.transform.position + new Vector3(offset.x, 0, offset.y);
            else
                position = BelsalorGameplay.Self.lastLeaderPosition + new Vector3(offset.x, 0, offset.y);
        }

        dead = false;
        recovering = false;
        transform.position = position;
        if (characterPrefab.characterCollider != null)
            characterPrefab.characterCollider.gameObject.layer = GameOptions.characterLayer;
        animatorSetBool("dead", false);
        animatorSetTrigger("recover");
        // Health is refilled, but mana is left as it was.
        healthPoints = maxHealthPoints;

        if (CameraController.Self != null)
            CameraController.Self.playerRespawnCameraGhosting(this, position);

        spawnEffects();
        setGracePeriod(respawnGraceTime);
        return true;
    }

    // For a while the player cannot be hurt, and blinks
    public void setGracePeriod(float time)
    {
        // Max keeps a longer grace period already running: with 3 s left, setGracePeriod(2) leaves
        // it at 3 s.
        graceEndTime = Mathf.Max(graceEndTime, EvilTimer.time(0) + time);
        if (damageReceiver != null)
            damageReceiver.avoidDamage = true;
    }

    private void updateGracePeriod()
    {
        if (graceEndTime <= 0)
            return;

        if (EvilTimer.time(0) >= graceEndTime)
        {
            graceEndTime = 0;
            if (damageReceiver != null)
                damageReceiver.avoidDamage = false;
            return;
        }

        // Flashes once every two feedback periods: a period of 0.1 gives a flash each 0.2 s.
        if (EvilTimer.time(0) - lastGraceFlash >= GameOptions.Self.graceFeedbackFlashPeriod * 2f)
        {
            lastGraceFlash = EvilTimer.time(0);
            graceFlashCharacter();
        }
    }

    #endregion

    #region Stun

    public override bool _stun(int stunPower)
    {
        // Refuses a dead or already stunned player before the base gets a say. All the state below
        // changes only if the base accepts.
        if (dead || stunned)
            return false;

        if (!base._stun(stunPower))
            return false;

        recovering = false;
        foreach (Action action in actions())
            action.resetAction();
        dropObject();

        // Counted down in _Update on timer 0; once below 0 the player unstuns itself.
        currentStunAmount = GameOptions.Self.defaultStunTime;
        stunned = true;
        if (characterPrefab.StunEffect != null)
            characterPrefab.StunEffect.SetActive(true);
        // The pickable layer lets other characters pick up the stunned body.
        if (characterPrefab.characterCollider != null)
            characterPrefab.characterCollider.gameObject.layer = GameOptions.pickableLayer;

        animatorSetBool("swim", false);
        _isCharacterSwimming = false;
        fall();
        animatorSetBool("stunned", true);
        return true;
    }

    public override void _unstun(bool selfRecovered)
    {
        if (dead || !stunned)
            return;

        // Whoever is carrying the player lets go first.
        if (objectController != null && objectController.myPicker != null)
            objectController.myPicker.dropObject();

        stunned = false;
        // Stays true until _stun or respawn clears it; meanwhile canBePicked is false.
        recovering = true;
        currentStunAmount = -1;
        if (characterPrefab.StunEffect != null)
            characterPrefab.StunEffect.SetActive(false);
        if (characterPrefab.characterCollider != null)
            characterPrefab.characterCollider.gameObject.layer = GameOptions.characterLayer;
        // The body is set upright again after being carried or thrown.
        transform.rotation = Quaternion.identity;
        animatorSetBool("stunned", false);
        animatorSetTrigger("recover");
    }

    #endregion

    #region Warp and camera bounds

    public void enableWrapWarning()
    {
        // Only calls SetActive when the state actually changes.
        if (characterPrefab.wrapWarning != null && !characterPrefab.wrapWarning.activeSelf)
            characterPrefab.wrapWarning.SetActive(true);
    }

    public void disableWrapWarning()
    {
        if (characterPrefab.wrapWarning != null && characterPrefab.wrapWarning.activeSelf)
            characterPrefab.wrapWarning.SetActive(false);
    }

    // The camera ghost carries the player to the leader: meanwhile it is hidden and out of play
    public void enableWarpMode()
    {
        // A second call does nothing. Only renderers that were on are recorded, so disableWarpMode
        // turns those back on and leaves the others off.
        if (warpMode)
            return;
        warpMode = true;
        dropObject();
        hiddenRenderers.Clear();
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            if (r.enabled)
            {
                r.enabled = false;
                hiddenRenderers.Add(r);
            }
        }
        if (damageReceiver != null)
            damageReceiver.avoidDamage = true;
    }

    public void disableWarpMode(Vector3 position)
    {
        if (!warpMode)
            return;
        warpMode = false;
        transform.position = position;
        foreach (Renderer r in hiddenRenderers)
        {
            if (r != null)
                r.enabled = true;
        }
        hiddenRenderers.Clear();
        // Damage stays blocked while a grace period is still running.
        if (damageReceiver != null && graceEndTime <= 0)
            damageReceiver.avoidDamage = false;
    }

    #endregion

    #region Interfaces

    public static void openInterface(GamePlayManager.PlayerEntity pe, bool? sellMode = null)
    {
        // Any type other than map, beliefs or journal opens the inventory, which is the only one
        // given sellMode.
        switch (lastOpenedInterface)
        {
            case GameInterfaceTypes.Map:
                currentlyOpenInterface = MinimapGui.create(pe);
                break;
            case GameInterfaceTypes.Beliefs:
                currentlyOpenInterface = BeliefsInterface.create(pe);
                break;
            case GameInterfaceTypes.Journal:
                currentlyOpenInterface = JournalInterface.create(pe);
                break;
            default:
                currentlyOpenInterface = SCMInventory.create(pe, sellMode);
                break;
        }
        if (pe.playerController != null)
            pe.playerController.interfaceOpenedFrame = Time.frameCount;
    }

    private void requestInterface(GameInterfaceTypes type)
    {
        // Resets the hold bar and hides the HUD before pausing and opening.
        interfaceOpening = 0;
        if (GameGui.Self != null)
        {
            GameGui.Self.updateOpeningInterface(this, 0);
            GameGui.Self.gameObject.SetActive(false);
        }
        // Set before openInterface, which chooses what to open from it.
        lastOpenedInterface = type;
        GamePlayManager.gamePaused = true;
        EvilAudioManager.Self.PlaySFX("GLOBAL", "toggleInventoryOn", EvilAudioManager.LoopType.NoLoop);
        openInterface(playerEntity);
    }

    private void closeInterface()
    {
        // A local copy, because the static is cleared inside the callback. The close work runs
        // only when closeCalled invokes the callback.
        GameInterface openInterface = currentlyOpenInterface;
        openInterface.closeCalled(true, () =>
        {
            currentlyOpenInterface = null;
            openInterface.closeInterface();
            if (GameGui.Self != null)
                GameGui.Self.gameObject.SetActive(true);
            GamePlayManager.gamePaused = false;
            EvilAudioManager.Self.PlaySFX("GLOBAL", "toggleInventoryOff", EvilAudioManager.LoopType.NoLoop);
        });
    }

    // Inventory, map, beliefs, journal in turn
    private void cycleInterface(int step)
    {
        GameInterface openInterface = currentlyOpenInterface;
        openInterface.closeCalled(false, () =>
        {
            openInterface.closeInterface();
            // Wraps around four: inventory (0) with step -1 gives (0 - 1 + 4) % 4 = 3, the
            // journal.
            lastOpenedInterface = (GameInterfaceTypes)(((int)openInterface.interfaceType + step + interfaceButtons.Length) % interfaceButtons.Length);
            PlayerController.openInterface(playerEntity);
        });
    }

    /// <summary>
    /// Index i is cast to GameInterfaceTypes when opening, so the order follows that enum's values.
    /// </summary>
    private static readonly string[] interfaceButtons = { "Open Inventory", "Open Map", "Open Beliefs", "Open Journal" };

    // The open interface belongs to this player: its input closes or cycles it (runs while the game is paused)
    private void handleInterfaceInput()
    {
        Player input = inputPlayer;
        if (input == null || currentlyOpenInterface == null || currentlyOpenInterface.ownerPlayerEntity != playerEntity || Time.frameCount == interfaceOpenedFrame)
            return;

        int open = (int)currentlyOpenInterface.interfaceType;
        // Cancel, or the button that opens the shown interface, closes it. The bounds check skips
        // that button for types past the four.
        if (input.GetButtonDown("Cancel") || (open < interfaceButtons.Length && input.GetButtonDown(interfaceButtons[open])))
            closeInterface();
        else if (input.GetButtonDown("Menu Interfaces Left"))
            cycleInterface(-1);
        else if (input.GetButtonDown("Menu Interfaces Right"))
            cycleInterface(1);
    }

    private void handleInterfaceOpening(Player input)
    {
        // Nothing opens before the game has started, while any interface is open, or without a
        // BelsalorGameplay.
        if (!gameStarted || currentlyOpenInterface != null || BelsalorGameplay.Self == null)
            return;

        for (int i = 0; i < interfaceButtons.Length; i++)
        {
            if (input.GetButtonDown(interfaceButtons[i]))
            {
                requestInterface((GameInterfaceTypes)i);
                return;
            }
        }

        // Releasing the button empties the bar.
        if (!input.GetButton("Open Interface"))
        {
            if (interfaceOpening > 0 && GameGui.Self != null)
                GameGui.Self.updateOpeningInterface(this, 0);
            interfaceOpening = 0;
            return;
        }

        // Alone, the player opens at once; with others it holds the button until the bar fills
        interfaceOpening += EvilTimer.deltaTime() / interfaceOpeningTime;
        // Example: with a 1 s opening time and 0.02 s frames, the bar fills in 50 frames. A single
        // player opens on the first held frame.
        if (BelsalorGameplay.Self.isSingleplayer || interfaceOpening >= 1f)
            requestInterface(lastOpenedInterface);
        else if (GameGui.Self != null)
            GameGui.Self.updateOpeningInterface(this, interfaceOpening);
    }

    #endregion

    #region Aim, pick and throw

    // Where the player aims, on the ground plane: from the mouse for the keyboard, from the aim stick otherwise
    private void updateAim(Player input, Vector3 movement)
    {
        // Keyboard: the mouse ray meets a horizontal plane at the player's height; a ray that
        // misses leaves aim at zero, and the last aim is kept. Stick: 0.2 is the dead zone, and a
        // full tilt gives maxThrowDistance. With the stick idle the movement direction is used, at
        // the previous length but at least minThrowDistance.
        Vector3 aim = Vector3.zero;
        if (isUsingKeyboard && Camera.main != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane ground = new Plane(Vector3.up, transform.position);
            float enter;
            if (ground.Raycast(ray, out enter))
                aim = ray.GetPoint(enter) - transform.position;
        }
        else
        {
            Vector3 stick = new Vector3(input.GetAxis("Aim Horizontal"), 0, input.GetAxis("Aim Vertical"));
            if (stick.sqrMagnitude > 0.04f)
                aim = stick * GameOptions.Self.maxThrowDistance;
            else if (movement.sqrMagnitude > 0.04f)
                aim = movement.normalized * Mathf.Max(lastAimedDir.magnitude, GameOptions.Self.minThrowDistance);
        }
        aim.y = 0;
        // A near-zero aim keeps the previous one.
        if (aim.sqrMagnitude > 0.0001f)
            lastAimedDir = aim;

        if (throwMarkerBehaviour == null)
            return;

        if (pickedObject == null)
        {
            throwMarkerBehaviour.hideMarker();
            return;
        }

        throwMarkerBehaviour.showMarker();
        throwMarkerBehaviour.playerHeight = transform.position.y;
        throwMarkerBehaviour.transform.position = transform.position;
        throwMarkerBehaviour.transform.rotation = Quaternion.LookRotation(getGizmoPointedDirection());
        throwMarkerBehaviour.setSize(transform.localScale, ThrowBehaviour.getThrowDistance(lastAimedDir.magnitude, throwDistanceBonus));
        // Moving while aiming marks the throw as imprecise.
        if (movement.sqrMagnitude > 0.01f)
            throwMarkerBehaviour.setNotPrecise();
    }

    public Vector3 getGizmoPointedDirection()
    {
        // Aim first, then where the player last looked, flattened, then +x.
        if (lastAimedDir.sqrMagnitude > 0.0001f)
            return lastAimedDir.normalized;
        if (lastLookedDirection.sqrMagnitude > 0.0001f)
            return new Vector3(lastLookedDirection.x, 0, lastLookedDirection.z).normalized;
        return Vector3.right;
    }

    // The nearest object (or stunned character) within reach that can be picked up
    private bool tryPickup()
    {
        Vector3 center = characterPrefab.pickUpPoint != null ? characterPrefab.pickUpPoint.position : transform.position;
        // Searches the pickable and character layers into the shared detectedColliders buffer;
        // count is at most that buffer's size.
        int count = Physics.OverlapSphereNonAlloc(center, pickupRadius, GameOptions.detectedColliders, (1 << GameOptions.pickableLayer) | (1 << GameOptions.characterLayer));
        ObjectController nearest = null;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < count; i++)
        {
            Transform root = SceneManager.Self.GetRootGameObject(GameOptions.detectedColliders[i].transform);
            if (root == null || root == transform)
                continue;
            ObjectController oc = root.GetComponent<ObjectController>();
            // Skips objects that are already being carried.
            if (oc == null || oc.myPicker != null)
                continue;
            CharacterController cc = root.GetComponent<CharacterController>();
            if (cc != null && !cc.canBePicked())
                continue;
            // Measured to each object's root, not to the collider hit.
            float distance = Vector3.Distance(center, root.position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = oc;
            }
        }
        // Only the nearest candidate is tried; if pickObject refuses it, nothing is picked.
        return nearest != null && pickObject(nearest);
    }

    public override void throwObject()
    {
        if (pickedObject == null)
            return;

        // Without an aim the fallback direction has length 1, so the throw distance is computed
        // from 1.
        Vector3 aim = lastAimedDir.sqrMagnitude > 0.0001f ? lastAimedDir : getGizmoPointedDirection();
        aimedSpot = transform.position + aim;
        lastThrowDistance = ThrowBehaviour.getThrowDistance(aim.magnitude, throwDistanceBonus);
        setLookDirection(aim.x);
        EvilAudioManager.Self.PlaySFX3D("3DSOUND", "lancio", transform, EvilAudioManager.LoopType.NoLoop);
        animatorSetTrigger("throw");
        // The stop time makes the player busy, so no other button acts until the throw is done.
        stopTime = throwStopTime;

        // The throw animation releases the object (startThrow); without it, the object leaves halfway through the stop
        throwPending = true;
        // Example: with a throwStopTime of 0.4, the object leaves 0.2 s after the throw starts.
        throwReleaseTime = EvilTimer.time(0) + throwStopTime * 0.5f;
    }

    public override void startThrow()
    {
        // Cleared first, so a release from the animation and one from the timer throw only once.
        throwPending = false;
        if (pickedObject == null)
            return;

        ObjectController oc = pickedObjectObjectController;
        // Cleared before throwMe, so the player no longer holds what it has thrown.
        pickedObject = null;

        Vector3 throwVector = aimedSpot - transform.position;
        throwVector.y = 0;
        lastThrowDistance = ThrowGizmoBehaviour.getAnisotropicLength(lastThrowDistance, throwVector);
        oc.throwMe(throwVector, lastThrowDistance, this);
    }

    // Turns the belt: the handheld item goes to one end of the belt, the item at the other end comes to hand
    private void swapHandheldItem(int step)
    {
        int beltSize = connector.gameUnit.rpgUnit.inventory["Belt"].slots.Length;
        if (beltSize == 0)
            return;

        // Example: hand H and belt A,B,C. Step 1 swaps the hand with slot 2 (hand C, belt A,B,H),
        // then swaps slots 2 and 1, then 1 and 0, leaving belt H,A,B. If the first swap fails,
        // nothing moves.
        int slot = step < 0 ? 0 : beltSize - 1;
        if (!swapInventoryItems("Equipment", 1, "Belt", slot))
            return;
        for (int i = 1; i < beltSize; i++)
        {
            int next = slot + (step < 0 ? 1 : -1);
            swapInventoryItems("Belt", slot, "Belt", next);
            slot = next;
        }
        EvilAudioManager.Self.PlaySFX("GLOBAL", "equipItem");
    }

    #endregion

    public void actionPrerequisitesNotMetFeedback()
    {
        showWarning("Red");
        EvilAudioManager.Self.PlaySFX("GLOBAL", "unequipItemDenied");
    }

    private void handleInput()
    {
        Player input = inputPlayer;
        // No input while a dialog pauses the game or stops this player.
        if (input == null || GamePlayManager.dialogPauseActive || dialogStopped)
            return;

        handleInterfaceOpening(input);
        // An open interface takes all of this player's input.
        if (currentlyOpenInterface != null)
            return;

        Vector3 movement = new Vector3(input.GetAxis("Move Horizontal"), 0, input.GetAxis("Move Vertical"));
        // Keeps diagonals from being faster: a keyboard diagonal of length 1.41 becomes 1.
        if (movement.sqrMagnitude > 1f)
            movement.Normalize();

        bool movementLocked;
        bool busy = actionsBusy(out movementLocked);

        // Movement and aim are read before the busy check, so a busy player whose movement is not
        // locked still moves.
        if (!movementLocked)
            characterMotor.handleControls(movement);

        updateAim(input, movement);

        if (busy)
            return;

        if (pickedObject != null)
        {
            if (input.GetButtonDown("Throw"))
                throwObject();
            else if (input.GetButtonDown("Eat"))
                eatActionHandler.startAction();
            else if (input.GetButtonDown("Drop Item"))
                dropObject();
        }
        else if (input.GetButtonDown("Pickup") && tryPickup())
        {
            // A successful pickup ends the frame's input; the super action and belt swap wait.
            return;
        }
        else if (input.GetButtonDown("Strike") && handheldItemActionHandler != null && !handheldItemActionHandler.actionIsActive)
        {
            handheldItemActionHandler.startAction();
        }

        // The super action and belt swap are checked whether or not an object is held.
        if (input.GetButtonDown("Special Ability") && superActionHandler != null && !superActionHandler.actionIsActive)
        {
            if (superActionHandler.startAction() && onSuperActionExecuted != null)
                onSuperActionExecuted();
        }

        if (input.GetButtonDown("Swap Item Left"))
            swapHandheldItem(-1);
        else if (input.GetButtonDown("Swap Item Right"))
            swapHandheldItem(1);
    }

    private void updateVibration()
    {
        // The vibration value decays for every player, but only players on a joystick feel it, on
        // each motor of each joystick they own.
        if (currentVibration <= 0 || playerEntity == null)
            return;
        currentVibration = Mathf.Max(0f, currentVibration - EvilTimer.deltaTime() * 2f);
        if (!isUsingController)
            return;
        foreach (Joystick joystick in inputPlayer.controllers.Joysticks)
        {
            for (int i = 0; i < playerEntity.vibrationMotorsCount; i++)
                joystick.SetVibration(i, currentVibration * GameOptions.Self.vibrationMultiplier, false);
        }
    }

    protected override void _alwaysUpdate()
    {
        base._alwaysUpdate();
        handleInterfaceInput();
    }

    protected override void _Update()
    {
        base._Update();
        updateGracePeriod();
        updateVibration();

        // Grace and vibration above keep running while dead or warped; nothing below does.
        if (dead || warpMode)
            return;

        if (stunned)
        {
            // The stun only counts down on the ground and while recovery is allowed; floor damage
            // still applies on the ground.
            if (!flying && !stunRecoveryDisabled)
            {
                currentStunAmount -= EvilTimer.timers[0].deltaTime;
                if (currentStunAmount < 0)
                    unstun(true);
            }
            if (!flying)
                manageFloorDamage();
            return;
        }

        if (stunCumulativeTimeWindow > 0)
        {
            // When the window runs out, the stun gathered toward the next stun starts again from
            // 0.
            stunCumulativeTimeWindow -= EvilTimer.timers[0].deltaTime;
            if (stunCumulativeTimeWindow <= 0)
                stunCumulativeAmount = 0;
        }

        updateCharacterController();
        if (flying)
            return;

        handleInput();

        // A copy, so the set of actions is fixed before any handleAction runs.
        foreach (Action action in new List<Action>(actions()))
        {
            if (action.actionIsActive)
                action.handleAction();
        }

        if (throwPending && EvilTimer.time(0) >= throwReleaseTime)
            startThrow();

        manageSwim();
        applyMovement(false);
        manageAnimations();
        // Cleared after applyMovement, so the next frame starts with none.
        dirVector = Vector3.zero;
        managePickedObject();

        // Resets the floor tick gap on any frame that took no floor damage.
        if (!managedFloorDamageThisFrame)
            floorTickTimeGap = 0;
    }

    public override bool dialogStart()
    {
        // A dead player refuses to join a dialog.
        if (dead)
            return false;
        base.dialogStart();
        // While true, handleInput reads nothing, until dialogEnd.
        dialogStopped = true;
        return true;
    }

    public override bool dialogEnd()
    {
        base.dialogEnd();
        dialogStopped = false;
        return true;
    }

    protected override void onBodyContactWithCharacter(CharacterController contact)
    {
        characterMotor.onCollision();
        foreach (Action action in actions())
        {
            if (action.actionIsActive)
                action.onCharacterContact(contact);
        }
    }
}
