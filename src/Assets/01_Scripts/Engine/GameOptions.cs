/*
 * Holds the game's tuning values and builds the boot scene's GUI skeleton. Self returns the cached
 * instance. When there is none, UtilityMethods.findOrCreate finds the scene's GameOptions, or adds
 * one to a new object that is kept across scene loads. Awake stores itself as that instance, then
 * fills each unset GUI reference by name, creating whatever is missing, so the panels and cameras
 * are set once Awake has run. StoryAchievementGui borrows this component to run its close timer.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// GameOptions holds the game's settings: build and platform, data folders, layers, the GUI roots and cameras of the
/// boot scene, and the tuning values of gameplay, flying numbers and menus. It lives on one object of the boot scene;
/// Self finds it, or makes it with its defaults.
/// </summary>
public class GameOptions : MonoBehaviour
{
	public enum BuildPlatform { STEAM, PS4, XBOXONE, WIIU }

	/// <summary>
	/// Serializable, so an array of these can be edited in the inspector and saved with the scene.
	/// It holds the two names and nothing else.
	/// </summary>
	[System.Serializable]
	public class PrefabRenamingCouple
	{
		public string oldName;
		public string newName;
	}

	/// <summary>
	/// The popup shown when a story achievement is unlocked: spawned under GuiRoot with its text, it closes itself
	/// after displayTime and then calls onClose.
	/// </summary>
	[System.Serializable]
	public class StoryAchievementGui
	{
		/// <summary>
		/// A path under Resources/, loaded again each time a popup is spawned.
		/// </summary>
		public string prefabName = "Gui/StoryAchievementGui";
		public float displayTime = 3f;

		public void spawn(string text, System.Action onClose)
		{
			// When no prefab is found the popup stays null, yet the timer still starts, so onClose
			// is called after displayTime all the same.
			GameObject prefab = (GameObject)Resources.Load(prefabName);
			GameObject popup = null;
			if (prefab != null)
			{
				popup = NGUITools.AddChild(Self.GuiRoot, prefab);
				// Only the first UILabel under the popup gets the text.
				UILabel label = popup.GetComponentInChildren<UILabel>();
				if (label != null) label.text = text;
			}
			// The timer runs as a coroutine of the GameOptions instance, because this nested class
			// is no MonoBehaviour and cannot run one itself.
			Self.StartCoroutine(close(popup, onClose));
		}

		IEnumerator close(GameObject popup, System.Action onClose)
		{
			// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the popup stays
			// open.
			yield return new WaitForSeconds(displayTime);
			if (popup != null) Destroy(popup);
			if (onClose != null) onClose();
		}
	}

	/// <summary>
	/// The cache behind Self, filled by Awake or on the first read of Self.
	/// </summary>
	private static GameOptions _self;

	public static GameOptions Self
	{
		// Adding the component to a new object runs its Awake at once, which stores it here and
		// builds the GUI roots before Self returns.
		get { return UtilityMethods.findOrCreate(ref _self); }
	}

	//	VERSIONS
	public static string buildVersion = "1.0.0";
	public static string beliefsVersion = "1";
	public static string controlsVersion = "1";

	/// <summary>
	/// Program sets demoMode from --demo after boot; the other flags keep their scene or default
	/// values.
	/// </summary>
	public BuildPlatform buildPlatform = BuildPlatform.STEAM;
	public bool demoMode = false;
	public bool simplifiedEditorBuild = true;
	public bool showTryButton = true;
	public ConsoleLogLevel EvilConsole_LogLEvel = ConsoleLogLevel.Warning;

	public BuildPlatform getBuildPlatform()
	{
		return buildPlatform;
	}

	//	LAYERS
	public const int defaultLayer = 0;
	/// <summary>
	/// Unity layer indices, 0 to 31; a mask sets bit 1 &lt;&lt; layer for each layer it includes.
	/// </summary>
	public const int ignoreRaycastLayer = 2;
	public const int liquidLayer = 4;
	public const int characterLayer = 8;
	public const int pickableLayer = 9;
	public const int bulletsLayer = 10;
	public const int debrisLayer = 11;
	public const int mapLayer = 12;
	public const int mapDecorationLayer = 13;
	public const int triggersLayer = 14;
	public const int splinesLayer = 15;
	public const int gizmoLayer = 16;
	public const int evilGuiLayer = 17;
	public const int minimapLayer = 18;
	public const int roofLayer = 19;
	public const int lineDebuggerLayer = 20;

	/// <summary>
	/// Default, map and decoration layers: 1 + 4096 + 8192 = 12289.
	/// </summary>
	public LayerMask characterMovementMask = (1 << defaultLayer) | (1 << mapLayer) | (1 << mapDecorationLayer);
	/// <summary>
	/// Adds the character and pickable layers, 256 and 512, to the movement mask's layers: 13057.
	/// </summary>
	public LayerMask editorRaycastMask = (1 << defaultLayer) | (1 << characterLayer) | (1 << pickableLayer) | (1 << mapLayer) | (1 << mapDecorationLayer);

	//shared buffers of the non-allocating physics queries
	public static Collider[] detectedColliders = new Collider[256];
	public static RaycastHit[] raycastHits = new RaycastHit[64];

	//	DATA FOLDERS (Resources/, StreamingAssets/)
	public string gameStartupScriptsFolder = "Lua/GameStartup";
	public string rpgStartupScriptsFolder = "Lua/RPGStartup";
	public string aiPath = "AI";
	public string protectedPrefabDirectory = "Protected";
	public string[] gamePrefabsDirectories = new string[] { "Effects", "Bullets", "CombatPrefabs", "Decorations", "Doors", "Tiles" };
	public PrefabRenamingCouple[] prefabRenamingCouples = new PrefabRenamingCouple[0];
	public int defaultPoolerSize = 1;
	public int defaultPoolerIncrement = 1;

	//	LANGUAGE AND CONTROLS
	public bool useSystemLanguage = false;
	public SystemLanguage gameLanguage = SystemLanguage.English;
	public SystemLanguage fallbackLanguage = SystemLanguage.English;
	public string controls_ProfileName = "Default";
	public Rewired.Data.UserDataStore_PlayerPrefs rewiredSaveData = new Rewired.Data.UserDataStore_PlayerPrefs();
	public float vibrationMultiplier = 1f;
	public int numberOfPlayers = 4;
	/// <summary>
	/// Four default colours, as many as numberOfPlayers.
	/// </summary>
	public Color[] playerColors = new Color[] { Color.red, Color.blue, Color.green, Color.yellow };

	//	GUI ROOTS AND CAMERAS OF THE BOOT SCENE
	public GameObject GuiRoot;
	public Camera GuiRootCamera;
	public GameObject FlyingNumbersPanel;
	public GameObject InfoBalloonsPanel;
	public GameObject LifeBarsPanel;
	public GameObject reconnectControllerScreen;
	public Camera menuCamera;
	public AudioListener audioListener;
	public StoryAchievementGui storyAchievementGui = new StoryAchievementGui();

	//	MENUS AND DIALOGS
	public float menuAppearTime = 0.5f;
	public float gameFadeInTime = 1f;
	public float dialogSkipMinTime = 0.3f;
	public bool clickToAdvanceDialogs = false;
	public float talkAnimPeriod = 0.15f;
	public bool autoSwapInventory = false;

	//	PROGRESSION
	public int dogPointsPerLevel = 1;
	public int dogLevelsPerTier = 5;
	public int currentMaxDogLevels = 30;
	public int finalMaxDogLevels = 30;
	public int expCurveBase = 100;
	public int expCurveIncrement = 50;
	public int maxDogPointsFromFlasks = 10;
	public int maxDogPointsFromQuests = 10;
	public int respecCostPerLevel = 10;
	public int defaultChallengeLives = 3;
	public float sellItemMoneyPercentage = 0.5f;
	public string spawnSpecialTier = "SpecialTier";
	/// <summary>
	/// Five colours by default, white first and orange last.
	/// </summary>
	public Color[] rarityColors = new Color[] { Color.white, Color.green, Color.blue, new Color(0.6f, 0.2f, 0.8f), new Color(1f, 0.5f, 0f) };
	public bool logDroppedResources = false;
	public bool logDroppedEquipment = false;

	//	CHARACTERS AND NPCS
	public Vector3 cameraFixedRotation = new Vector3(30f, 0f, 0f);
	public float maxWalkAngle = 45f;
	public float basePickupStopTime = 0.2f;
	public float baseThrowStopTime = 0.2f;
	public float minimumStopTime = 0.1f;
	public float defaultStunTime = 2f;
	public float cumulativeStunTimeWindow = 3f;
	public int characterBodyStunPower = 1;
	public float playerSuperGraceTime = 2f;
	public float floorDamageTickInSeconds = 1f;
	public float friendlyFireMultiplier = 0.5f;
	public float enemyAiTargetingRadiusBoost = 4f;
	public float maxTargetBulletAimedDistance = 10f;
	public float npcActionSpeedScaleMultiplier = 1f;
	public float postActionWaitScaleMultiplier = 1f;
	public float warningTimeScaleMultiplier = 1f;
	public float npcBounceAtRemainingTime = -1f;
	public float maxNpcBounceTimer = 0.5f;
	public float minNpcBounceTime = 0.1f;
	/// <summary>
	/// Linear from (0,0) to (1,1), so the output equals the input over that range.
	/// </summary>
	public AnimationCurve npcBounceFunction = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public float hitFeedbackFlashPeriod = 0.1f;
	public Color hitFeedbackFlashColor = Color.red;
	public Color goodHitFeedbackFlashColor = Color.green;
	public float graceFeedbackFlashPeriod = 0.1f;
	public Color graceFeedbackFlashColor = Color.white;
	public Color angerFlashColor = Color.red;

	//	OBJECTS, THROWS AND BULLETS
	public float minThrowDistance = 1f;
	public float maxThrowDistance = 8f;
	public bool anisotropicAim = true;
	public float throwPowerCalibTangent = 1f;
	public float throwPowerCalibIntersect = 0f;
	public float pickedColliderResizeTime = 0.2f;
	public float parabolicAngle = 45f;
	public float parabolicTorque = 1f;
	public float boomerangBuoyancy = 0.8f;
	public float boomerangMidPointLerp = 0.5f;
	public float boomerangReturnMinBias = 1f;
	public float boomerangReturnMaxBias = 3f;
	public float boomerangStartVelocityPercentage = 0.5f;
	public float boomerangTorque = 1f;
	public float lightLandedItemDrag = 1f;
	public float mediumLandedItemDrag = 3f;
	public float heavyLandedItemDrag = 6f;
	public float inelasticLandedItemDrag = 20f;
	public Vector3 wallBounceMultipliers = new Vector3(3f, 2f, 3f);
	public float itemsDrowningTime = 1f;
	public float baseExplosionPower = 10f;
	public float[] explosionRadiuses = new float[] { 1f, 2f, 3f, 4f };
	public float maxBulletLifetime = 10f;
	public AnimationCurve floatingBulletsDeceleration = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public float rainStartHeight = 10f;
	public int rainPerTierDamage = 5;
	public Vector2 objectsBouncingScale = new Vector2(1.1f, 0.9f);
	public float objectsBouncingTime = 0.5f;
	public float moneyDisappearTime = 10f;
	public float moneyDisappearFlashTime = 3f;
	public float moneyDisappearFlashPeriod = 0.1f;
	public float audioMinTimeGap = 0.1f;

	//	FLYING NUMBERS
	public UIFont flyingNumberIconFont;
	public UIFont flyingNumbersFontNew;
	public int flyingNumbersFontSpacing = 0;
	public UIFont onomatopoeiasFontNew;
	public int onomatopoeiasFontSpacing = 0;
	public UIFont infoTextsFontNew;
	public int infoTextsFontSpacing = 0;
	public float textFadeTime = 0.3f;
	/// <summary>
	/// Starts at 1.5 and eases to 1 by time 1.
	/// </summary>
	public AnimationCurve sizeFlash = AnimationCurve.EaseInOut(0f, 1.5f, 1f, 1f);
	public float damageSizeMult = 1f;
	public float damageCriticalSizeMult = 1.5f;
	public float damageDropAccel = 10f;
	public float damageLifetime = 1f;
	public Vector2 damageAverageSpeed = new Vector2(1f, 3f);
	public Vector2 damageDisplacement = new Vector2(0.2f, 0.2f);
	public Color damagePhysicalColor = Color.white;
	public Color damageFireColor = new Color(1f, 0.5f, 0f);
	public Color damagePoisonColor = Color.green;
	public Color damageMagicColor = Color.magenta;
	public Color damageTrueColor = Color.yellow;
	public Color damageTrueColorBase = Color.white;
	public Color damageHealingColor = Color.green;
	public float onomSizeMult = 1f;
	public float onomDropAccel = 5f;
	public float onomLifetime = 1f;
	public Vector2 onomAverageSpeed = new Vector2(1f, 2f);
	public Vector2 onomDisplacement = new Vector2(0.2f, 0.2f);
	public float onomMinRotationAbsDeg = 5f;
	public float onomMaxRotationAbsDeg = 20f;
	public float onomRotationSpeed = 30f;
	public Color criticalAuxColor = Color.yellow;
	public Color dodgeAuxColor = Color.cyan;
	public float infoSizeMult = 1f;
	public float infoDropAccel = 0f;
	public float infoQueueDelay = 0.3f;
	public Vector2 infoQueueSpeed = new Vector2(0f, 1f);
	public Vector2 infoQueueFixedOffset = new Vector2(0f, 0.5f);
	public Vector2 infoQueueRandomOffset = new Vector2(0.1f, 0.1f);
	public float auxSizeMult = 1f;
	public float auxDropAccel = 0f;
	public float auxLifetime = 1f;
	public float auxAngleZ = 0f;
	public float auxQueueDelay = 0.3f;
	public Vector2 auxQueueSpeed = new Vector2(0f, 1f);
	public Vector2 auxQueueFixedOffset = new Vector2(0f, 0.5f);
	public Vector2 auxQueueRandomOffset = new Vector2(0.1f, 0.1f);
	public Color coinsPickedTextColor = Color.yellow;
	public Color cookiesPickedTextColor = new Color(0.8f, 0.5f, 0.2f);

	void Awake()
	{
		// Stored first, so Self returns this instance from here on, whatever findOrCreate would
		// have found.
		_self = this;
		//the boot scene's GUI root, panels and cameras: found by name, or made when the scene holds none
		if (GuiRoot == null) GuiRoot = GameObject.Find("GuiRoot") ?? new GameObject("GuiRoot");
		// Takes the first Camera under GuiRoot, GuiRoot's own included; otherwise a child named
		// Camera, found or made, gets a new one.
		if (GuiRootCamera == null) GuiRootCamera = GuiRoot.GetComponentInChildren<Camera>() ?? child(GuiRoot, "Camera").AddComponent<Camera>();
		// Each panel is the GuiRoot child of that name, made empty when missing; references set in
		// the scene are kept.
		if (FlyingNumbersPanel == null) FlyingNumbersPanel = child(GuiRoot, "FlyingNumbersPanel");
		if (InfoBalloonsPanel == null) InfoBalloonsPanel = child(GuiRoot, "InfoBalloonsPanel");
		if (LifeBarsPanel == null) LifeBarsPanel = child(GuiRoot, "LifeBarsPanel");
		if (reconnectControllerScreen == null)
		{
			reconnectControllerScreen = child(GuiRoot, "ReconnectControllerScreen");
			// Hidden whether child found the screen or made it; a screen assigned in the scene
			// keeps its own state.
			reconnectControllerScreen.SetActive(false);
		}
		//the menus' camera is the main one; in a level the game camera takes its place
		if (menuCamera == null) menuCamera = child(gameObject, "MenuCamera").AddComponent<Camera>();
		menuCamera.tag = "MainCamera";
		// Made on a child of this object only when none is assigned.
		if (audioListener == null) audioListener = child(gameObject, "AudioListener").AddComponent<AudioListener>();
	}

	/// <summary>
	/// Returns the direct child with that name, or else a new empty one parented there.
	/// Transform.Find reads a name holding '/' as a path.
	/// </summary>
	static GameObject child(GameObject parent, string name)
	{
		Transform t = parent.transform.Find(name);
		if (t != null) return t.gameObject;
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
