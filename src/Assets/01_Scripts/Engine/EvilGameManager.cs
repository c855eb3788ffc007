using UnityEngine;

/// <summary>
/// GameManager is the central controller for the game. At start it initializes the game's systems and states in order,
/// then updates the game states and the message dispatcher every frame.
/// Child classes override the virtual hooks to customize the initialization.
/// </summary>
public class EvilGameManager : MonoBehaviour 
{
	public StateManager gameStates;

	public static EvilGameManager Self
	{
		get
		{
			// Unity's overloaded bool treats a destroyed manager as missing, so a new search runs
			// after it is destroyed.
			if (!self)
				self = FindObjectOfType(typeof(EvilGameManager)) as EvilGameManager;
			return self;
		}
	}
	private static EvilGameManager self;

	public bool readyToStartGameApplication = false;
	bool alreadyStarted = false;

	public virtual void beforeGameInit()
	{
	}

	public virtual void afterGameInit()
	{
	}

	public virtual void startGame()
	{
	}

	private void startGameApplication()
	{
		beforeGameInit();

		UnityEngine.Debug.Log("Setting audio settings");
		//audio settings are loaded from the AudioSettings object.
		AudioSettings.loadAndApply();

		UnityEngine.Debug.Log("Setting resolution");
		ScreenResolution.loadAndApply();

		UnityEngine.Debug.Log("Initializing static objects");
		ResourceManager.init();

		GameUnitFactory.init();

		UnityEngine.Debug.Log("Initializing Game States Manager");
		gameStates = new StateManager();

		UnityEngine.Debug.Log("Initializing log system");
		EvilLogger.logSystemInfo();

		UnityEngine.Debug.Log("Creating game states");
		initGameStates();

		UnityEngine.Debug.Log("Initializing Store Engine");
		InGameStoreManager.init();

		UnityEngine.Debug.Log("Initializing scripting engine");
		LuaManager.getGameLua();

		UnityEngine.Debug.Log("Loading catalogs");
		CatalogManager.init();
		CatalogManager.loadCurrentLanguageCatalog();

		UnityEngine.Debug.Log("Initializing MessageDispatcher");
		MessageDispatcher.init();

		UnityEngine.Debug.Log("Executing startup scripts");
		LuaManager.executeGameStartupScripts();

		UnityEngine.Debug.Log("Loading RPGEngine rules");
		RuleManager.init();
		RuleManager.loadRules();

		UnityEngine.Debug.Log("Init PlayerProfileManager");
		//start the player profile manager
		if (GameOptions.Self.getBuildPlatform() == GameOptions.BuildPlatform.STEAM)
		{
			PlayerProfileManager.Self.init(SteamWrapper.Self);
		}


		afterGameInit();

		startGame();
	}

	public virtual void initGameStates()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (alreadyStarted)
		{
			// Updates run only after startup, because gameStates and the dispatcher are created
			// there.
			gameStates.update();

			MessageDispatcher.Self.update();
		}
		else
		{
			if (readyToStartGameApplication)
			{
				// Both flags change before starting, so startup runs at most once.
				readyToStartGameApplication = false;
				alreadyStarted = true;

				startGameApplication();
			}
		}
	}

	public static void log(string lg)
	{
		Debug.Log(lg);
	}
}
