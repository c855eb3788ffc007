/*
 * Runs an in-game level editor as a singleton Unity component: OnGUI draws the IMGUI panels, and
 * Update handles keyboard, mouse and camera input every frame. Start builds a catalog selector
 * whose callbacks create a preview "marker". Update moves that marker under the mouse and places a
 * real copy on click, or otherwise raycasts under the mouse to select scene objects. Selecting an
 * object attaches a Gizmo component and rebuilds the inspector, stats and logic editors for a
 * single selection. selectedTool and selectedSubTool are shared by both loops and decide which
 * panels draw and which input applies. Scenes are saved under StreamingAssets in Scenes or
 * Prefabs, and their logic graphs go in a per-scene folder named after the file without its
 * extension.
 */
using System.Collections.Generic;
using UnityEngine;
using GenericUtilities;
using System.IO;
using System;
using BelnoTec.Utils;

public class EditorGui : MonoBehaviour {
    /// <summary>
    /// Plug-in hook kept in editorExtensions. Update calls onMouseDown when a left click in the
    /// scene hits no gizmo, unit or prefab. validMousePosition treats every rect returned by
    /// getWindowRects as GUI area that blocks scene clicks, and a null array is skipped.
    /// </summary>
    public interface EditorExtension {
        void onMouseDown();
        Rect[] getWindowRects();
    }

    /// <summary>
    /// Sent to the current marker with each OnMarkerGUI message. Its windows list is read by
    /// validMousePosition, and a mouse inside any of those rects blocks placement clicks. A fresh
    /// instance is created whenever a new marker is made, so rects from an earlier marker are
    /// dropped.
    /// </summary>
    public class MarkerGuiInfo {
        public List<Rect> windows = new List<Rect>();
    }

	public GUISkin editorGuiSkin;
	/// <summary>
	/// Logic graph editor for the current single selection. selectGameObject sets it and
	/// deselectGameObject clears it. It is drawn only in subtool 1, and it is handed to
	/// logicGraphSaver.Update on every GUI call.
	/// </summary>
	public LogicEngineEditor aiEditor;
	public GUIStatsInspector statInspector;
	public GUIGameObjectInspector objectInspector = null;
	public GUISceneHierarchy sceneHierarchy = null;
	public GUIGameObjectSelector gameObjectSelector;
    public GUILogicEngineDummySelector logicDummySelector;
    /// <summary>
    /// Exists only while tool 2 is active: Update opens it on entering tool 2 and destroys its
    /// GameObject on leaving. resetEditor and the TRY path also destroy it.
    /// </summary>
    public GUIPreviewSaver previewSaver;

    //editor extensions
    public List<EditorExtension> editorExtensions = new List<EditorExtension>();

    //undo queue
    public UndoQueue undoQueue = new UndoQueue();

    // remember last ai editors
    public Dictionary<GameUnitConnector, LogicEngineEditor> aiEditors = new Dictionary<GameUnitConnector, LogicEngineEditor>();
    public void resetAiEditors() {
        aiEditors.Clear();
    }

    // these guis are used for both, 3d/2d mode editors
    public GUICatalogManager catalogInspector = new GUICatalogManager();
    public GUIGlobalVariablesManager globalVariablesInspector = new GUIGlobalVariablesManager();
    public GUILayerHelper layerHelper = new GUILayerHelper();
    public GUIEditorToolbar editorToolbar = new GUIEditorToolbar();

    /// <summary>
    /// Its open(callback) runs before loading and after every save; loading a scene happens inside
    /// its callback. OnGUI draws and updates it on every call while the editor is shown.
    /// </summary>
    public GUILogicGraphSaver logicGraphSaver = new GUILogicGraphSaver();

    /// <summary>
    /// Set in Awake, so Self is null until an EditorGui has awoken. If several instances exist, the
    /// last one to awake is returned.
    /// </summary>
    protected static EditorGui _self;
	public List<GameObject> selectedObjects = new List<GameObject>();
	/// <summary>
	/// Returns null for zero selected objects and also for two or more. The inspector, the stats
	/// and logic editors, F-to-focus and snap-to-floor therefore act only when exactly one object
	/// is selected.
	/// </summary>
	public GameObject selectedObject {
		get {
			if (selectedObjects.Count != 1) {
				return null;
			} else {
				return selectedObjects[0];
			}
		}
	}
	public static EditorGui Self {
		get {
			return _self;
		}
	}
	
	//2d mode configurations
	bool _twoDmode = false;
	/// <summary>
	/// Only set2Dmode changes this flag, and it also reconfigures the grid and the camera
	/// projection, so the two never get out of step.
	/// </summary>
	public bool twoDmode {
		get {
			return _twoDmode;
		}
		private set {
			_twoDmode = value;
		}
	}
	float _twoDzoom = 1.0f;
	/// <summary>
	/// Multiplicative 2D zoom. Each frame with the scroll wheel moving changes it by 10% of its
	/// current value: 1.0 grows to 1.1 on scroll down, and 1.1 shrinks to 0.99 on scroll up. It
	/// also scales the 2D pan speed.
	/// </summary>
	public float twoDzoom {
		get {
			return _twoDzoom;
		}
		private set {
			_twoDzoom = value;
		}
	}
	
	//Other Y/N configs
	Camera gameCamera;
	Transform editorCamera;
	/// <summary>
	/// With drawEditor false, OnGUI draws nothing and Update stops after the shortcut keys. With
	/// overlay true, OnGUI skips the top bar, subtool column and grid window and shows a shortcut
	/// hint, but the tool panels further down still draw.
	/// </summary>
	bool drawEditor = false;
	bool overlay = false;
	bool showGizmos = true;

    //editor camera light
    bool editorLight = false;

	//Markers
	GameObject gameUnitMarker;
	/// <summary>
	/// Only one of the three markers is normally set, because every selector callback and
	/// destroyMarker clear all three before a new one is made.
	/// </summary>
	GameObject gamePrefabMarker;
	GameObject scenePrefabMarker;
	MarkerGuiInfo markerGuiInfo = new MarkerGuiInfo();

	/// <summary>
	/// Picks the first non-null marker in the order unit, prefab, scene prefab, and returns null
	/// when no marker exists; Update uses that null to choose between placing and selecting.
	/// </summary>
	public GameObject getMarker() {
		if (gameUnitMarker != null) {
			return gameUnitMarker;
		} else if (gamePrefabMarker != null) {
			return gamePrefabMarker;
		} else {
			return scenePrefabMarker;
		}
	}


	//behaviours
	bool detachCamera = false;
	bool sceneStarted = false;
	bool panEnabled = false;

	//tools
	Texture tRotate;
	Texture tTranslate;
	/// <summary>
	/// The array index is what selectedTool means: 0 is selection, 1 shows the catalog and global
	/// variables, 2 shows scene lighting and fog. Under tool 0, subTools index 0 is
	/// placement/selection, 1 the logic editor and 2 the stats inspector.
	/// </summary>
	Texture[] tools = new Texture[3];
	public Texture[] subTools = new Texture[3];
	public int selectedTool;
	public int selectedSubTool;
	/// <summary>
	/// Values stored at the end of the previous OnGUI call. They are compared with the current ones
	/// to send OnEditorGUIStart and OnEditorGUIStop once on a change. OnGUI runs several times per
	/// frame, so "previous" means the previous GUI event, not the previous frame.
	/// </summary>
	int lastTool;
	int lastSubtool;
	/// <summary>
	/// Area of the subtool column below the top bar. validMousePosition also excludes it, so clicks
	/// on these buttons do not select or place objects.
	/// </summary>
	Rect subtoolRect = new Rect(5, 40, 130, 144);

	//fast selection groups
	GameObject[][] fastSelectionGroups = new GameObject[10][];

	//editor options
	public enum Mode {Scene, Prefab};
	public enum PlaceMode {Pivot, Bottom};
	public Mode editorMode = Mode.Scene;
	public PlaceMode placeMode = PlaceMode.Bottom;
	/// <summary>
	/// Static, so it outlives any instance. It holds the scene file name with extension but no
	/// folder. An empty value hides the Save button, makes AddSceneLogic return early and makes
	/// initEditor open the load dialog.
	/// </summary>
	public static string filename = string.Empty;
	/// <summary>
	/// Folder under StreamingAssets chosen from editorMode; any value other than Prefab resolves to
	/// Scenes.
	/// </summary>
	public string savePath {
		get {
			if (editorMode == Mode.Scene) {
				return "Scenes";
			} else if (editorMode == Mode.Prefab) {
				return "Prefabs";
			} else {
				return "Scenes";
			}
		}
	}
	public string sceneLogicsDirectory {
		get {
			if (editorMode == Mode.Scene) {
				return "SceneLogics";
			} else if (editorMode == Mode.Prefab) {
				return "PrefabLogics";
			} else {
				return "SceneLogics";
			}
		}
	}
	/// <summary>
	/// Absolute logic folder. For example, in Scene mode it is
	/// StreamingAssets/&lt;aiPath&gt;/SceneLogics, and with filename "level1.scene"
	/// currentSceneLogicsPath adds "/level1".
	/// </summary>
	public string sceneLogicsPath {
		get {
			return Application.streamingAssetsPath + "/"
					+ GameOptions.Self.aiPath + "/"
					+ sceneLogicsDirectory;
		}
	}
	public string currentSceneLogicsPath {
		get {
			return sceneLogicsPath + "/"
					+ Path.GetFileNameWithoutExtension(filename);
		}
	}
	/// <summary>
	/// Same folder relative to the aiPath root. It is stored on logic units via setLogic, and
	/// DeleteSceneLogic turns it back into an absolute path by prefixing StreamingAssets/aiPath.
	/// </summary>
	public string currentRelativeSceneLogicsPath {
		get {
			return sceneLogicsDirectory + "/"
					+ Path.GetFileNameWithoutExtension(filename);
		}
	}
	/// <summary>
	/// Removes a scene's logic folder recursively, then every file in Scenes or Prefabs matching
	/// the bare name plus ".*". For example, "level1.scene" deletes the folder SceneLogics/level1
	/// and files such as level1.scene and level1.scene.meta. The extension is stripped first, so
	/// the name may be passed with or without it.
	/// </summary>
	public static void deleteScene(string name, Mode mode) {
		// mode
		string basePath = Application.streamingAssetsPath + "/"
					+ GameOptions.Self.aiPath + "/";
		if (mode == Mode.Scene) {
			basePath += "SceneLogics";
		} else if (mode == Mode.Prefab) {
			basePath += "PrefabLogics";
		} else {
			Debug.LogError("unknown Mode, cant delete scene");
			return;
		}


		//logic dir
		string logicDir = basePath + "/" + Path.GetFileNameWithoutExtension(name);

		if (Directory.Exists(logicDir)) {
			Directory.Delete(logicDir, true);
		}
		//delete scene file
		name = Path.GetFileNameWithoutExtension(name);
		// Unlike the logic folder, scene files sit directly under StreamingAssets, without the
		// aiPath segment.
		basePath = Application.streamingAssetsPath + "/";
		if (mode == Mode.Scene) {
			basePath += "Scenes";
		} else if (mode == Mode.Prefab) {
			basePath += "Prefabs";
		} else {
			Debug.LogError("unknown Mode, cant delete scene");
			return;
		}
		foreach (string f in Directory.GetFiles(basePath, name + ".*")) {
			File.Delete(f);
		}
	}


    /// <summary>
    /// Runs before any Start, so other components can use Self from their own Start.
    /// </summary>
    void Awake() {
        _self = this;
    }

	// Use this for initialization
	void Start () {
		//config gui
		gizmoGui.init(128, 128);

		//icons
		tTranslate = Resources.Load("GUI/translateIcon") as Texture;
		tRotate = Resources.Load("GUI/rotateIcon") as Texture;
		tools[0] = Resources.Load("GUI/selectIcon") as Texture;
		tools[1] = Resources.Load("GUI/catalogIcon") as Texture;
		tools[2] = Resources.Load("GUI/configIcon") as Texture;
		subTools[0] = Resources.Load("GUI/selectToolIcon") as Texture;
		subTools[1] = Resources.Load("GUI/iaIcon") as Texture;
		subTools[2] = Resources.Load("GUI/statIcon") as Texture;
		tTranslate = Resources.Load("GUI/translateIcon") as Texture;
		tRotate = Resources.Load("GUI/rotateIcon") as Texture;

		// Default gizmo mode; activeGizmo copies it onto every new Gizmo, and the subtool buttons
		// change it.
		gizmoType = GizmoMode.Position;

		// Each of the three callbacks handles one catalog kind: a game unit by name, a prefab
		// object, or a scene-prefab file. Each one destroys the current marker first, so an empty
		// name or a null prefab only clears the preview. The new marker follows the mouse in
		// Update, and placeMarker later creates a separate real object from the selector's current
		// choice.
		gameObjectSelector = new GUIGameObjectSelector(
			delegate(string gameUnitName) {
				destroyMarker();
				if (gameUnitName != string.Empty) {
					GameUnit marker = GameUnitFactory.instantiateGameUnit(
                        gameUnitName, RaycastPoint(), Quaternion.Euler(0, 0, 0));
					// The preview unit gets no logic graph and restartAi is turned off. The unit
					// that actually enters the scene is created separately in placeMarker.
					marker.connector.restartAi = false;
					marker.connector.logicGraph = null;
					gameUnitMarker = marker.gameObject;

                    if (gameUnitMarker.GetComponent<GameUnitDefaultDeactivator>() == null) {
                        gameUnitMarker.AddComponent<GameUnitDefaultDeactivator>();
                    }

                    // The colliders are switched off using the ignore-raycast layer, and the
                    // Rigidbody is removed, so the mouse raycasts in Update are not stopped by the
                    // preview and physics does not move it.
                    gameUnitMarker.DisableColliders(GameOptions.ignoreRaycastLayer);
                    if (gameUnitMarker.GetComponent<Rigidbody>() != null) {
                        Destroy(gameUnitMarker.GetComponent<Rigidbody>());
                    }

					markerGuiInfo = new MarkerGuiInfo();
                    layerHelper.apply(gameUnitMarker);

                    // With the grid on, the marker is pre-rotated about the grid axis. currentMode
                    // is the axis index, so currentMode 2 gives pivot (0,0,1) and a rotation of
                    // editorGrid.angle degrees about Z.
                    if (editorGrid.enabled()) {
                        Vector3 pivot = Vector3.zero;
                        pivot[editorGrid.currentMode] = 1;
                        gameUnitMarker.transform.Rotate(pivot, editorGrid.angle);
                    }
                    // DontRequireReceiver lets markers without an OnMarker handler pass silently.
                    gameUnitMarker.SendMessage("OnMarker", SendMessageOptions.DontRequireReceiver);
					deselectGameObject();
				}
		}, delegate(UnityEngine.Object gamePrefab) {
			destroyMarker();
			if (gamePrefab != null) {
				gamePrefabMarker = (GameObject)Instantiate(gamePrefab);
                gamePrefabMarker.DisableColliders(GameOptions.ignoreRaycastLayer);

				if (gamePrefabMarker.GetComponent<Rigidbody>() != null) {
					Destroy(gamePrefabMarker.GetComponent<Rigidbody>());
				}
				// Only the root Rigidbody is destroyed; child bodies are kept but made kinematic
				// so they stop simulating while the preview moves.
				Rigidbody[] tmp = gamePrefabMarker.GetComponentsInChildren<Rigidbody>();
				foreach (Rigidbody r in tmp) {
					r.isKinematic = true;
				}

				markerGuiInfo = new MarkerGuiInfo();
                layerHelper.apply(gamePrefabMarker);

                if (editorGrid.enabled()) {
                    Vector3 pivot = Vector3.zero;
                    pivot[editorGrid.currentMode] = 1;
                    gamePrefabMarker.transform.Rotate(pivot, editorGrid.angle);
                }

                gamePrefabMarker.SendMessage("OnMarker", SendMessageOptions.DontRequireReceiver);
				deselectGameObject();
			}
        }, delegate (string filename) {
            destroyMarker();
            if (filename != string.Empty) {
                scenePrefabMarker = SceneManager.Self.AddScenePrefab(
                    filename, Vector3.zero, Quaternion.identity).gameObject;
                scenePrefabMarker.DisableColliders(GameOptions.ignoreRaycastLayer);

                if (scenePrefabMarker.GetComponent<Rigidbody>() != null) {
                    Destroy(scenePrefabMarker.GetComponent<Rigidbody>());
                }
                Rigidbody[] tmp = scenePrefabMarker.GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody r in tmp) {
                    r.isKinematic = true;
                }

                markerGuiInfo = new MarkerGuiInfo();
                scenePrefabMarker.SendMessage("OnMarker", SendMessageOptions.DontRequireReceiver);
                layerHelper.apply(scenePrefabMarker);

                if (editorGrid.enabled()) {
                    Vector3 pivot = Vector3.zero;
                    pivot[editorGrid.currentMode] = 1;
                    scenePrefabMarker.transform.Rotate(pivot, editorGrid.angle);
                }

                deselectGameObject();
            }
        });
		// The selector window starts below the 35-pixel top bar and fills the remaining screen
		// height as measured once at Start.
		gameObjectSelector.windowRect.y = 35;
		gameObjectSelector.windowRect.height = Screen.height - 35;

		// The grid is created here, so any Update or OnGUI code that dereferences editorGrid
		// depends on Start having run first.
		editorGrid = new EditorGrid();
		editorGrid.windowRect.x += 128;
        // initEditor is deferred through Easing.easeNextFrame instead of running inside Start.
        Easing.easeNextFrame(string.Empty, delegate(Easing e){
            initEditor();
        }, RenderTimerType.UnityUpdate);
    }

    /// <summary>
    /// Each call instantiates a fresh "EditorCamera" from Resources with its Camera disabled.
    /// MouseLook is added inactive, with pitch clamped to ±89.9 degrees and yaw to 0–360, and the X
    /// sensitivity is copied from Y. A CameraSwitcher is added for the ortho/perspective switch,
    /// and the camera is registered under "EditorCamera".
    /// </summary>
    void createEditorCamera() {
        editorCamera = ((GameObject)Instantiate(Resources.Load("EditorCamera"))).transform;
        editorCamera.name = "EditorCamera";
        editorCamera.GetComponent<Camera>().enabled = false;
        editorCamera.gameObject.AddComponent<MouseLook>();
        editorCamera.GetComponent<MouseLook>().active = false;
        editorCamera.GetComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseXAndY;
        editorCamera.GetComponent<MouseLook>().minimumY = -89.9f;
        editorCamera.GetComponent<MouseLook>().maximumY = 89.9f;
        editorCamera.GetComponent<MouseLook>().minimumX = 0;
        editorCamera.GetComponent<MouseLook>().maximumX = 360f;
        editorCamera.GetComponent<MouseLook>().sensitivityX = editorCamera.GetComponent<MouseLook>().sensitivityY;
        editorCamera.gameObject.AddComponent<CameraSwitcher>();
        CameraManager.Self.addCamera("EditorCamera", editorCamera);
    }

    /// <summary>
    /// Order matters: the editor camera must exist before freeCamera and showGizmo, which both
    /// dereference editorCamera. The saved camera pose is restored only when the scene data holds
    /// one. sceneHierarchy is created only once and survives later reloads.
    /// </summary>
    void initEditor() {
        createEditorCamera();
        
        SceneData data = SceneManager.Self.getLoadedSceneData();
        if (data.editorCameraPosition != null) {
			editorCamera.position = data.editorCameraPosition.ToVector3();
		}
		if (data.editorCameraRotation != null) {
            editorCamera.rotation = Quaternion.Euler(data.editorCameraRotation.ToVector3());
		}
        
        Transform cameraTransform = CameraManager.Self.getCamera("GameCamera");
        if (cameraTransform != null) {
            gameCamera = cameraTransform.GetComponent<Camera>();
            
        }

        
        // When a game camera exists, freeCamera copies its position and rotation onto the editor
        // camera, so the pose restored above remains only when there is no game camera.
        freeCamera(true);

        openEditor();
        showGizmo(true);
		
		if (sceneHierarchy == null) {
			sceneHierarchy = new GUISceneHierarchy();
            sceneHierarchy.windowRect.x = 5;
			sceneHierarchy.windowRect.y = 195;
		}

		// Without a chosen scene, the load/new dialog is opened so the user picks one before
		// editing.
		if (filename == String.Empty || filename == null) {
			// get the initial scene name
			openLoadSceneGui();
		}
    }
    
    /// <summary>
    /// Clears per-scene editor state before a new or loaded scene: the marker, the selection, the
    /// hierarchy, running easings, the preview saver and the cached AI editors. It also forces the
    /// free camera.
    /// </summary>
    void resetEditor() {
        destroyMarker();
        selectedTool = 0;
		editorLight = false;
        freeCamera(true);
        deselectGameObject();

        externalGameUnits.Clear();
        sceneHierarchy.reset();
        EasingManager.removeAllEasings();
        gameCamera = null;
        selectedTool = 0;
		if (previewSaver != null) {
			Destroy(previewSaver.gameObject);
        }
		previewSaver = null;
        resetAiEditors();
    }

    /// <summary>
    /// The logic saver dialog runs first, and only its callback opens GUISceneLoader. The loader's
    /// first callback builds a new scene; the second loads an existing one.
    /// </summary>
    void openLoadSceneGui() {
        logicGraphSaver.open(() => {
            GUISceneLoader.open(delegate (Mode mode, string file, string unityScene) {
                /* Creates new scene file (name) and unity scene.
                Create main logicGraph too. 
                Create logic folder and add main logic.
                load perspective camera as default.*/
                resetEditor();
                // editorMode must be set before any path is built, because savePath and
                // sceneLogicsDirectory read it.
                editorMode = mode;



                // The name must be set before AddSceneLogic, which returns early on an empty name
                // and derives its folder from it. Path.GetFileName drops any folder part of the
                // chosen path.
                EditorGui.filename = Path.GetFileName(file);
                // Free data
                SceneManager.Self.freeScene();

                // create the logic graph dir & logic file
                AddSceneLogic("Main");

                // unity scene
                createEditorCamera();
                SceneManager.Self.LoadUnityScene(unityScene, "Scene", 0, 0, 0);


                // this will load a default scene & create the logicGraph
                SceneManager.Self.Save(savePath + "/" + EditorGui.filename);
                // Saving comes before reopening the saver, so a new scene such as "level1.scene"
                // is first written to Scenes/level1.scene in Scene mode.
                logicGraphSaver.open(null);

                // camera
                CameraManager.Self.setMainCamera("EditorCamera");


            }, delegate (Mode mode, string file) {
                /* Loads the existing scene. */
                // free
                resetEditor();

                // Mode and filename are set before Load so that savePath resolves to the right
                // folder. initEditor runs only in Load's completion callback.
                editorMode = mode;
                EditorGui.filename = Path.GetFileName(file);
                SceneManager.Self.Load(savePath + "/" + EditorGui.filename, null, null, null, null, delegate () {
                    initEditor();
                });
            });
        });

    }

    /// <summary>
    /// Creates a logic dummy unit and suffixes its ID stat with "." + name, so an ID X becomes
    /// X.Main. An optional logicFile seeds its graph. The graph is then built and written to disk.
    /// For scene "level1.scene" and name "Main", the file goes to
    /// StreamingAssets/&lt;aiPath&gt;/SceneLogics/level1/Main.logic, and the unit then points at
    /// the relative "SceneLogics/level1/Main.logic".
    /// </summary>
    public void AddSceneLogic(string name, string logicFile = null) {
        if (filename == null || filename == String.Empty) {
            return;
        }

        // Both folders are created on demand; for a brand-new scene the per-scene folder does not
        // exist yet.
        if (!Directory.Exists(sceneLogicsPath)) {
            Directory.CreateDirectory(sceneLogicsPath);
        }
        if (!Directory.Exists(currentSceneLogicsPath)) {
            Directory.CreateDirectory(currentSceneLogicsPath);
        }
        GameUnit logicDummy = SceneManager.Self.AddGameUnit(
            "LogicEngineDummy", Vector3.zero, Quaternion.identity, null, true);
        Stat idStat = logicDummy.rpgUnit.objectStats["Generics"]["ID"];
        idStat.asString = idStat.asString + "." + name;

        if (logicFile != null) {
            logicDummy.setLogic(logicFile, true);
        }

        // The graph is loaded from the seeded logic before saving, so saveToFile writes a
        // populated graph rather than a null one.
        logicDummy.connector._loadAI();
        
        string logicPath = currentSceneLogicsPath + "/" + name + ".logic";
        
        LogicEngineGraph.saveToFile(logicPath, logicDummy.connector.logicGraph);
        logicDummy.setLogic(currentRelativeSceneLogicsPath + "/" + name + ".logic", true);
    }

    /// <summary>
    /// Resolves the unit's aiFileName against StreamingAssets/aiPath, then deletes that file and
    /// any ".meta" sidecar before removing the unit from the scene. File.Delete does nothing for a
    /// missing file, but throws if the folder is missing.
    /// </summary>
    public void DeleteSceneLogic(GameUnit logicObject) {
        Debug.LogError("Deleted: " + logicObject.connector.aiFileName);
        string logicPath = Application.streamingAssetsPath + "/"
            + GameOptions.Self.aiPath + "/" + logicObject.connector.aiFileName;
        File.Delete(logicPath);
        if (File.Exists(logicPath + ".meta")) {
            File.Delete(logicPath + ".meta");
        }

        SceneManager.Self.RemoveGameUnit(logicObject);
    }

	// Editor gui
	void OnGUI() {
		// Nothing is drawn while the editor is closed, including the logic saver dialog.
		if (drawEditor == false) {
			return;
		}
		
		// GUI.skin has to be set inside every OnGUI call for this component's controls to use it.
		if (editorGuiSkin != null) {
			GUI.skin = editorGuiSkin;
		}
        

        // Drawn at the bottom-left, 128 pixels up from the bottom edge, matching the size given to
        // gizmoGui.init.
        gizmoGui.OnGUI(0, Screen.height - 128);

		if (overlay == false) {
			if (selectedTool == 0) {
				editorGrid.onGui();
			}
		}


		if (overlay == false) {
			drawTopBar();

			GUILayout.BeginArea(subtoolRect);
			if (selectedTool == 0) {
				GUILayout.BeginHorizontal();
				selectedSubTool = GUILayout.SelectionGrid(selectedSubTool, subTools, 1, GUILayout.Width(32),
                    GUILayout.Height(144));
				// In player builds with simplifiedEditorBuild, a click on the logic subtool is
				// undone right after the selection grid. The Tab key in Update can still set 1
				// until the next GUI call resets it.
				if (!Application.isEditor && GameOptions.Self.simplifiedEditorBuild) {
					if (selectedSubTool == 1) {
						selectedSubTool = 0;
					}
				}
				if (selectedSubTool == 0) {
					GUILayout.BeginVertical();
					// The space choice is stored in localSpace and pushed to the live gizmo.
					// Gizmos created later pick it up in activeGizmo.
					if (GUILayout.Button(localSpace ? "local" : "global", GUILayout.Width(50), GUILayout.Height(45)) == true) {
                        localSpace = localSpace == true ? false : true;
						if (gizmo != null) {
                            gizmo.localSpace = localSpace;
						}
					}
					GUILayout.EndVertical();
					GUILayout.BeginVertical();
					// The active gizmo mode button is drawn white and the other gray. GUI.color is
					// reset to white afterwards so later controls are not tinted.
					if (gizmoType == GizmoMode.Position) {
						GUI.color = Color.white;
					} else {
						GUI.color = Color.gray;
					}
					if (GUILayout.Button(tTranslate, GUILayout.Width(30)) == true) {
						gizmoType = GizmoMode.Position;
						if (gizmo != null) {
							gizmo.setType(gizmoType);
						}
					}
					if (gizmoType == GizmoMode.Rotation) {
						GUI.color = Color.white;
					} else {
						GUI.color = Color.gray;
					}
					if (GUILayout.Button(tRotate, GUILayout.Width(30)) == true) {
						gizmoType = GizmoMode.Rotation;
						if (gizmo != null) {
							gizmo.setType(gizmoType);
						}
					}
					GUI.color = Color.white;
					GUILayout.EndVertical();
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndArea();
		} else {
			GUILayout.Label("Editor: Ctrl+E");
		}

		if (selectedTool == 0 && selectedSubTool == 0) {
			if (objectInspector != null) {
				objectInspector.OnGui();
			}
			sceneHierarchy.OnGui();

            layerHelper.OnGui();
            editorToolbar.OnGui();
		}
		// The selector is created on the first GUI call in subtool 1 and drawn from the next call
		// on. Its height leaves 130 pixels under a top of 195; on a 1080-pixel screen that is 1080
		// − 195 − 130 = 755.
		if (selectedTool == 0 && selectedSubTool == 1) {
			if (logicDummySelector != null) {
				logicDummySelector.OnGui();
			} else {
				logicDummySelector = new GUILogicEngineDummySelector();
                logicDummySelector.windowRect.x = 5;
                logicDummySelector.windowRect.y = 195;
				logicDummySelector.windowRect.height = Screen.height - logicDummySelector.windowRect.y - 130;
			}
			if (aiEditor != null) {
                aiEditor.drawEditor(40, 40);
            }
		} else {
			// Outside the logic subtool, a selected object named LogicEngineDummy is deselected on
			// every GUI call.
			if (selectedObject != null && selectedObject.name == "LogicEngineDummy") {
                deselectGameObject();
			}
		}

		// This compares against the values saved at the very end of the previous OnGUI call.
		bool isLastFrameSubtoolChanged = false;
		if (lastTool != selectedTool || lastSubtool != selectedSubTool) {
			isLastFrameSubtoolChanged = true;
		}

		// In the stats subtool, the stat inspector draws when the single selected unit has an
		// rpgUnit. Otherwise, a selected GamePrefab in full editor mode is offered a button to
		// attach a game unit.
		if (selectedTool == 0 && selectedSubTool == 2) {
			if (statInspector != null) {
				statInspector.OnGui();
			} else {
				//static/editor target
				if (selectedObject != null && selectedObject.GetComponent<GamePrefab>() != null && overlay == false) {
					GUILayout.BeginArea(new Rect(Screen.width / 2 - 60, 40, 120, 100));
					GUILayout.Label("Static object: ");
					// Adds a GameUnitAutoInit with ID "GenericGU" and links the prefab to the new
					// unit. In edit mode the unit's logic is paused. It gets a free ID derived
					// from its name, and the label is set to that ID. Reselecting then rebuilds
					// the stat inspector and AI editor for the new connector, unless left Control
					// is held, which would toggle the object off.
					if (GUILayout.Button("Attach GameUnit")) {
						GameUnitAutoInit initter = selectedObject.AddComponent<GameUnitAutoInit>();
						initter.GameUnitID = "GenericGU";
						initter.init();

                        GameUnitConnector guc = selectedObject.GetComponent<GameUnitConnector>();
                        selectedObject.GetComponent<GamePrefab>().gameUnit = guc.gameUnit;
                        if (guc.logicGraph != null && !playMode()) {
                            guc.logicGraph.pause();
                        }

                        guc.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString = SceneManager.Self.getFreeRpgunitId(guc.name);
						setGameUnitLabel(guc.gameUnit, guc.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString);

                        selectGameObject(selectedObject);
					}
                    GUILayout.EndArea();
				}
			}

			if (selectedObject != null) {
				// OnEditorGUIStart goes out only when the tool or subtool changed, not when the
				// selection changes within the stats subtool. OnEditorGUI is broadcast to the
				// object and its children on every GUI call.
				if (isLastFrameSubtoolChanged) {
					selectedObject.gameObject.BroadcastMessage("OnEditorGUIStart", SendMessageOptions.DontRequireReceiver);
				}
				selectedObject.gameObject.BroadcastMessage("OnEditorGUI", SendMessageOptions.DontRequireReceiver);
			}
		} else if (isLastFrameSubtoolChanged && lastSubtool == 2) {
            if (selectedObject != null) {
				selectedObject.BroadcastMessage("OnEditorGUIStop", SendMessageOptions.DontRequireReceiver);
            }
        }

		if (selectedTool == 0 && selectedSubTool == 0) {
			if (gameObjectSelector != null) {
				gameObjectSelector.OnGui();
			}
		} else {
			// Any tool other than placement removes the preview on every GUI call.
			destroyMarker();
		}

		if (selectedTool == 1) {
            GUILayout.BeginArea(new Rect(5, 40, 250, 30));
            // Tool 1 reuses selectedSubTool as its tab index. Coming from subtool 2 draws neither
            // panel until a tab is clicked.
            selectedSubTool = GUILayout.SelectionGrid(selectedSubTool, 
                new string[] { "catalog", "global variables" }, 2);
            GUILayout.EndArea();

            if (selectedSubTool == 0) {
                catalogInspector.OnGui();
            } else if (selectedSubTool == 1) {
                globalVariablesInspector.OnGui();
            }
        }

		// Edits the loaded SceneData and applies each value to RenderSettings at once, so the
		// scene shows the result and the values are written on the next save.
		if (selectedTool == 2) {
            SceneData sd = SceneManager.Self.getLoadedSceneData();
			GUILayout.BeginArea(new Rect(10, 50, 300, Screen.height - 50));
			GUILayout.BeginHorizontal();
			GUILayout.Label("Ambient light");
			if (GUILayout.Button("...")) {
				if (sd.ambientLightColor == null) {
                    sd.ambientLightColor = new SerializableColor();
				}
				ColorPicker.Open(sd.ambientLightColor.ToColor(), delegate(Color color) {
                    sd.ambientLightColor.Set(color);
					// While the editor light is on, the chosen ambient color is only stored.
					// Turning the light off reads it back from the scene data.
					if (!editorLight) {
						RenderSettings.ambientLight = color;
					}
				});
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Fog");
			// The fog flag is written to RenderSettings on every GUI call, not only when the
			// toggle changes.
			sd.fog = GUILayout.Toggle(sd.fog, string.Empty);
			RenderSettings.fog = sd.fog;
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			if (sd.fog) {
				GUILayout.BeginHorizontal();
				GUILayout.Label("Fog color");
				if (GUILayout.Button("...")) {
					ColorPicker.Open(sd.fogColor.ToColor(), delegate(Color color) {
                        sd.fogColor.Set(color);
						RenderSettings.fogColor = color;
					});
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				GUILayout.Label("Fog mode");
				GUI.backgroundColor =  Color.white;
				// The button for the current fog mode is drawn on a blue background, and the color
				// is reset to white before the next button.
				if (sd.fogMode == FogMode.Linear) {
					GUI.backgroundColor =  Color.blue;
				}
				if (GUILayout.Button("Linear")) {
                    sd.fogMode = FogMode.Linear;
				}
				GUI.backgroundColor =  Color.white;
				if (sd.fogMode == FogMode.Exponential) {
					GUI.backgroundColor =  Color.blue;
				}
				if (GUILayout.Button("Exponential")) {
                    sd.fogMode = FogMode.Exponential;
				}
				GUI.backgroundColor =  Color.white;
				if (sd.fogMode == FogMode.ExponentialSquared) {
					GUI.backgroundColor =  Color.blue;
				}
				if (GUILayout.Button("Exponential squared")) {
                    sd.fogMode = FogMode.ExponentialSquared;
				}
				GUI.backgroundColor = Color.white;
				RenderSettings.fogMode = sd.fogMode;
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				// Density affects the exponential modes, while start and end affect linear fog;
				// all three are applied regardless of the current mode.
				sd.fogDensity = LEGUIHelper.floatField("Fog density", sd.fogDensity);
				RenderSettings.fogDensity = sd.fogDensity;
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				sd.linearFogStart = LEGUIHelper.floatField("Linear fog start", sd.linearFogStart);
				RenderSettings.fogStartDistance = sd.linearFogStart;
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				sd.linearFogEnd = LEGUIHelper.floatField("Linear fog end", sd.linearFogEnd);
				RenderSettings.fogEndDistance = sd.linearFogEnd;
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}


			GUILayout.EndArea();
		}

		if (selectedTool == 0 && selectedSubTool == 0) {
			if (scenePrefabMarker != null) {
				scenePrefabMarker.SendMessage("OnMarkerGUI", markerGuiInfo, SendMessageOptions.DontRequireReceiver);
			}
			if (gameUnitMarker != null) {
				gameUnitMarker.SendMessage("OnMarkerGUI", markerGuiInfo, SendMessageOptions.DontRequireReceiver);
			}
			if (gamePrefabMarker != null) {
				gamePrefabMarker.SendMessage("OnMarkerGUI", markerGuiInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		logicGraphSaver.OnGui();
		logicGraphSaver.Update(aiEditor);
        // Storing these last gives the next OnGUI call the values to compare for change detection.
        lastTool = selectedTool;
        lastSubtool = selectedSubTool;
	}

	/// <summary>
	/// The toolbar writes selectedTool directly. In edit mode the bar offers Save, Save as, Load
	/// and TRY; during play only STOP appears. Export buttons appear unless simplifiedEditorBuild
	/// is set.
	/// </summary>
	public void drawTopBar() {
		GUI.Box (new Rect (0, 0, Screen.width - 5, 35), string.Empty, GUI.skin.GetStyle("TopBar"));
		GUILayout.BeginArea(new Rect(1, 5, Screen.width - 10, 32));
		GUILayout.BeginHorizontal();
		selectedTool = GUILayout.Toolbar(selectedTool, tools);
		if (!playMode()) {
			GUILayout.Space(20);
			// Save is hidden while no file name is set. The marker is destroyed first; a
			// scene-prefab marker is added through SceneManager like a real object.
			if (filename != string.Empty && GUILayout.Button("Save") == true) {
				destroyMarker();

                SceneManager.Self.Save(savePath + "/" + filename);
                logicGraphSaver.open(null);
            }
			// The chosen name gets ".scene" appended when it lacks it, so "level2" becomes
			// "level2.scene" and "level2.txt" becomes "level2.txt.scene". Logic files are copied
			// into the new per-scene folder, and the dummies' graph paths are rewritten before
			// saving under the new name. The old scene's files stay on disk.
			if (GUILayout.Button("Save as") == true) {
				destroyMarker();
				EvilFileBrowser.Open(Application.streamingAssetsPath + "/" + savePath + "/",
					EvilFileBrowserMode.newFile, delegate (string file) {
                        string oldName = filename;

                        filename = Path.GetFileName(file);
                        // if no .scene extension, add it
                        if (Path.GetExtension(filename) != ".scene") {
                            filename += ".scene";
                        }

                        // copy the logics to the new scene's logic dir
                        string oldLogicDir = sceneLogicsPath + "/"
                                            + Path.GetFileNameWithoutExtension(oldName);
                        string logicDir = sceneLogicsPath + "/"
                                    + Path.GetFileNameWithoutExtension(filename);
                        if (!Directory.Exists(logicDir)) {
                            Directory.CreateDirectory(logicDir);
                        }
                        // With the same name the list is empty, so no file is copied onto itself.
                        // Only top-level files are copied, overwriting any existing ones.
                        string[] logicFiles = oldLogicDir == logicDir ? new string[0] : Directory.GetFiles(oldLogicDir, "*.*", SearchOption.TopDirectoryOnly);
                        foreach (string logicFile in logicFiles) {
                            File.Copy(logicFile, logicFile.Replace(oldLogicDir, logicDir), true);
                        }

                        //update relative paths

                        foreach (GameUnit g in SceneManager.Self.gameUnits) {
                            if (g.gameObject.name == "LogicEngineDummy") {
                                // Rewrites, for example, "SceneLogics/level1/Main.logic" to
                                // "SceneLogics/level2/Main.logic", and aiFileName is synced to
                                // match.
                                g.connector.logicGraph.filename = g.connector.logicGraph.filename.Replace(
                                    sceneLogicsDirectory + "/"
                                    + Path.GetFileNameWithoutExtension(oldName),
                                    sceneLogicsDirectory + "/"
                                    + Path.GetFileNameWithoutExtension(filename));
                                g.connector.aiFileName = g.connector.logicGraph.filename;
                            }
                        }
                        
                        SceneManager.Self.Save(savePath + "/" + filename);
                        logicGraphSaver.open(delegate () {
                            aiEditors.Clear();
                        });
					}, ".scene", "Save scene");
			}
			GUILayout.Space(20);
			if (GUILayout.Button("Load") == true) {
                openLoadSceneGui();
            }
			GUILayout.Space(50);
			GUILayout.Label(filename);
			GUILayout.Space(20);
			// TRY saves a ".tryScene" snapshot, clears editor state and reloads ".tryScene.scene"
			// in play mode. Over the next update ticks it then fetches the game camera, switches
			// to it and closes the editor, and one tick later it resumes logic. The nested
			// easeNextFrame calls spread these steps over consecutive updates.
			if (GameOptions.Self.showTryButton) {
				if (GUILayout.Button("TRY") == true) {
					destroyMarker();

					SceneManager.Self.Save(".tryScene");
                    logicGraphSaver.open(delegate () {
                        editorLight = false;
                        selectedTool = 0;
                        freeCamera(false);
                        deselectGameObject();
                        sceneHierarchy.reset();

                        externalGameUnits.Clear();
                        EasingManager.removeAllEasings();
                        if (previewSaver != null) {
                            Destroy(previewSaver.gameObject);
                        }
                        previewSaver = null;

                        SceneManager.Self.Load(".tryScene.scene", null, null, null, null, delegate () {
                            sceneStarted = true;

                            gameCamera = null;

                            // initEditor switches to the free camera and reopens the editor, and
                            // the delayed steps below then switch back to the game camera.
                            initEditor();

                            //delayed code

                            Easing.easeNextFrame("editorGui", delegate (Easing es) {
                                Easing.easeNextFrame("editorGui", delegate (Easing _es) {
                                    Transform cameraTransform = CameraManager.Self.getCamera("GameCamera");
                                    if (cameraTransform != null) {
                                        gameCamera = cameraTransform.GetComponent<Camera>();
                                    }

                                    freeCamera(false);

                                    Easing.easeNextFrame("editorGui", delegate (Easing __es) {
                                        SceneManager.Self.resumeLogic();
                                    }, RenderTimerType.UnityUpdate);
                                    closeEditor();
                                    sceneStarted = true;
                                }, RenderTimerType.UnityUpdate);
                            }, RenderTimerType.UnityUpdate);
                        });
                    });
				}
			}
		} else {
			// Reloads the snapshot saved by TRY, which discards everything that happened during
			// play, then leaves play mode and reinitializes the editor.
			if (GUILayout.Button("STOP") == true) {
				deselectGameObject();
                externalGameUnits.Clear();
                sceneHierarchy.reset();

                SceneManager.Self.Load(".tryScene.scene", null, null, null, null, delegate () {
                    sceneStarted = false;
                    gameCamera = null;
                    initEditor();
                });
			}
		}

		if (!GameOptions.Self.simplifiedEditorBuild) {
			if (GUILayout.Button("Export Selected Objects")) {
				// Writes a Wavefront OBJ to "Assets/Object.obj" relative to the working directory,
				// replacing any earlier export.
				string route = "Assets/Object.obj";
				
				if (File.Exists(route)) {
					File.Delete(route);
				}
				
				//errase file
				FileStream fs = new FileStream(route, FileMode.Create);

				// The gizmo is removed for the export and added back afterwards, so its handles
				// are not written into the file.
				if (gizmo != null) {
					gizmo.removeGizmo();
				}

				// The running vertex total is passed into each export and the returned total
				// carried forward, so each object's indices continue after the vertices already
				// written.
				int vertexCount = 0;
				foreach(GameObject obj in selectedObjects) {
					vertexCount = OBJLoader.ExportGameObject(obj, fs, vertexCount);
				}


				if (gizmo != null) {
					gizmo.addGizmo();
				}
				
				fs.Close();
			}
			// Exports every game unit and game prefab known to SceneManager into the same file,
			// regardless of selection.
			if (GUILayout.Button("Export scene")) {
				string route = "Assets/Object.obj";
				
				if (File.Exists(route)) {
					File.Delete(route);
				}
				
				//errase file
				FileStream fs = new FileStream(route, FileMode.Create);
				
				if (gizmo != null) {
					gizmo.removeGizmo();
				}

				int vertexCount = 0;
				foreach (GameUnit obj in SceneManager.Self.gameUnits) {
					vertexCount = OBJLoader.ExportGameObject(obj.connector.gameObject, fs, vertexCount);
				}
				foreach (GamePrefab obj in SceneManager.Self.gamePrefabs) {
					vertexCount = OBJLoader.ExportGameObject(obj.gameObject, fs, vertexCount);
				}
				
				if (gizmo != null) {
					gizmo.addGizmo();
				}

				fs.Close();
			}
		}
		GUILayout.FlexibleSpace();

		GUILayout.Label("Mode");
		if (GUILayout.Button(twoDmode ? "2D" : "3D") == true) {
			set2Dmode(!twoDmode);
		}
		GUILayout.Space(50);
		GUILayout.Label("Gizmos");
		if (GUILayout.Button(showGizmos.ToString()) == true) {
			showGizmos = !showGizmos;
			showGizmo(showGizmos);
		}
		GUILayout.Space(50);

		// The camera toggle only appears once a game camera exists, since freeCamera forces the
		// free camera otherwise.
		if (gameCamera != null) {
			GUILayout.Label("camera");
			string text = "Player";
			if (detachCamera == true) {
				text = "Free";
			}
			if (GUILayout.Button(text) == true) {
				freeCamera(detachCamera == true ? false : true);
			}
			GUILayout.Space(50);
		}

        GUILayout.Label("Light");
        // Light on sets pure white ambient light. Light off restores the ambient color stored in
        // the loaded scene data.
        if (GUILayout.Button(editorLight ? true.ToString() : false.ToString()) == true) {
            editorLight = editorLight ? false : true;
            if (editorLight) {
                RenderSettings.ambientLight = Color.white;
            } else {
                RenderSettings.ambientLight = SceneManager.Self.getLoadedSceneData().ambientLightColor.ToColor();
            }
        }
        GUILayout.Space(50);

        if (GUILayout.Button("^") == true) {
			overlayEditor();
		}
		if (GUILayout.Button("X") == true) {
			closeEditor();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// The label lives as a string in the Generics/LABEL stat. placeMarker and the Attach button
	/// set it equal to the unit's ID stat.
	/// </summary>
	public void setGameUnitLabel(GameUnit gu, string label) {
		gu.rpgUnit.objectStats["Generics"]["LABEL"].asString = label;
	}
	public string getGameUnitLabel(GameUnit gu) {
		return gu.rpgUnit.objectStats["Generics"]["LABEL"].asString;
	}


    public EditorGrid editorGrid;
	//gizmo config
	Gizmo gizmo;
	GizmoGui gizmoGui = new GizmoGui();
	GizmoMode gizmoType;
    bool localSpace = true;
	Vector3 offsetPoint;
	Quaternion offsetRotation;
	float offsetDeltaRotation;
	Vector3 clickPoint;

	//gizmo
	public void showGizmo(bool show) {
		showGizmos = show;
		int triggersMask = 1 << GameOptions.triggersLayer;
		int splinesMask = 1 << GameOptions.splinesLayer;
		if (showGizmos) {
			if (gameCamera != null) {
				gameCamera.cullingMask |= triggersMask;
                gameCamera.cullingMask |= splinesMask;
            }
            editorCamera.GetComponent<Camera>().cullingMask |= triggersMask;
            editorCamera.GetComponent<Camera>().cullingMask |= splinesMask;
        }  else {
			if (gameCamera != null) {
				gameCamera.cullingMask &= ~triggersMask;
                gameCamera.cullingMask &= ~splinesMask;
            }
            editorCamera.GetComponent<Camera>().cullingMask &= ~triggersMask;
            editorCamera.GetComponent<Camera>().cullingMask &= ~splinesMask;
        }
	}

	/// <summary>
	/// True only between TRY and STOP.
	/// </summary>
	public bool playMode() {
		return sceneStarted;
	}

	/// <summary>
	/// GUI coordinates run downward from the top, while Input.mousePosition runs upward from the
	/// bottom. point minus mousePosition gives (x, height − y, z): on a 1080-pixel screen, mouse
	/// (200, 1000) becomes GUI (200, 80).
	/// </summary>
	public bool validMousePosition() {
        //Converts from Real mouse position to GUI mouse position
        Vector3 point = new Vector3(Input.mousePosition.x * 2, Screen.height, Input.mousePosition.z * 2);
        

        bool invalid = false;
		/* Calculates if the mouse is hovering any gui */
		foreach (Rect window in markerGuiInfo.windows) {
            if (window.Contains(point - Input.mousePosition)) {
				invalid = true;
				break;
			}
		}

		// Rects from registered extensions are checked the same way as the marker windows.
		foreach(EditorExtension e in editorExtensions) {
			Rect[] rects = e.getWindowRects();
			if (rects == null) {
				continue;
			}
			
			foreach (Rect window in rects) {
				if (window.Contains(point - Input.mousePosition)) {
					invalid = true;
					break;
				}
			}
		}

        // Returns true only when the mouse is below the 35-pixel top bar and over none of the
        // editor windows. gameObjectSelector and editorGrid are dereferenced without checks, so
        // this needs Start to have run.
        return Input.mousePosition.y < Screen.height - 35
        && !gameObjectSelector.MouseHover()
        && !subtoolRect.Contains(point - Input.mousePosition)
        && (objectInspector == null || !objectInspector.windowRect.Contains(point - Input.mousePosition))
        && (objectInspector == null || !objectInspector.inputWindow || !objectInspector.inputWindowRect.Contains(point - Input.mousePosition))
        && !editorGrid.mouseHover()
        && (sceneHierarchy == null || !sceneHierarchy.MouseHover())
        && !editorToolbar.MouseHover()
        && !layerHelper.MouseHover()
        && (logicGraphSaver == null || !logicGraphSaver.MouseHover())
        && !invalid;
    }
	


	// Update is called once per frame
	void Update() {
        // Ctrl+Shift+Z undoes the last registered placement.
        if (Input.GetKeyDown(KeyCode.Z)
         && (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
         && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))) {
            //undo
            undoQueue.undo();
        }

		gizmoGui.UpdateRotation();


        // Tab cycles the subtool 0→1→2→0 under any tool, even while the editor is hidden.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            selectedSubTool = (selectedSubTool + 1) % 3;
        }

        // Left Control plus a digit stores the selection. The digit alone, with the mouse outside
        // GUI areas, replaces the selection with the stored group. Digit KeyCodes are built by
        // name, "Alpha0" to "Alpha9".
        if (Input.GetKey(KeyCode.LeftControl)) {
            for (int i = 0; i <= 9; i++) {
                if (Input.GetKeyDown((KeyCode)System.Enum.Parse(typeof(KeyCode), "Alpha" + i))) {

                    fastSelectionGroups[i] = selectedObjects.ToArray();
                }
            }
        } else if (validMousePosition()) {
            //Fast select groups
            for (int i = 0; i <= 9; i++) {
                if (Input.GetKeyDown((KeyCode)System.Enum.Parse(typeof(KeyCode), "Alpha" + i)) && fastSelectionGroups[i] != null) {
                    // Recall clears the selection first, then adds each stored object with
                    // clearList false so they accumulate.
                    deselectGameObject();
                    foreach (GameObject g in fastSelectionGroups[i]) {
                        if (g != null) {
                            selectGameObject(g, false);
                        }
                    }
                }
            }
        }

		// Runs even while the editor is hidden, so the preview saver follows the tool choice at
		// all times.
		if (selectedTool == 2) {
            if (previewSaver == null) {
				previewSaver = GUIPreviewSaver.open();
			}
		} else {
			if (previewSaver != null) {
				Destroy(previewSaver.gameObject);
				previewSaver = null;
			}
		}
		
		// Retried every frame, because the game camera may only register after the editor starts
		// or after a scene load.
		if (gameCamera == null) {
            Transform cameraTransform = CameraManager.Self.getCamera("GameCamera");
            if (cameraTransform != null) {
                gameCamera = cameraTransform.GetComponent<Camera>();
            }
		}

		if (Input.GetKeyDown(KeyCode.G)) {
            editorGrid.toggle();
		}
		
		if (selectedObject != null && Input.GetKeyDown(KeyCode.F)) {
            FocusCameraOnGameObject(selectedObject);
		}
		if (Input.GetKeyDown(KeyCode.F1)) {
			set2Dmode(twoDmode ? false : true);
		}
		if (Input.GetKeyDown(KeyCode.F2)) {
			showGizmo(showGizmos ? false : true);
		}
		// F3 toggles the camera. Switching back to the game camera closes the editor, so it is
		// reopened only when the free camera is now active.
		if (Input.GetKeyDown(KeyCode.F3)) {
			freeCamera(detachCamera ? false : true);
			if (detachCamera) {
                
                openEditor();
			}
		}
		
		// Ctrl+D duplicates the selection, in the selection subtool only.
		if (selectedTool == 0 && selectedSubTool == 0 && Input.GetKey(KeyCode.LeftControl)
		    && Input.GetKeyDown(KeyCode.D) && selectedObjects.Count > 0) {
                cloneSelection();
		}

		//mouse zoom
		if (selectedTool != 0 || selectedSubTool != 1) {
			if (validMousePosition()) {
				if (twoDmode) {
					if (Input.GetAxis("Mouse ScrollWheel") < 0) {
						twoDzoom += twoDzoom * 0.1f;
                        editorCamera.GetComponent<CameraSwitcher>().setZoom(twoDzoom);
                    }
					if (Input.GetAxis("Mouse ScrollWheel") > 0) {
						twoDzoom -= twoDzoom * 0.1f;
                        editorCamera.GetComponent<CameraSwitcher>().setZoom(twoDzoom);
                    }
				} else {
					float speedup = 1.0f;
					if (Input.GetKey(KeyCode.LeftShift)) {
						speedup *= 4;
					}
					if (Input.GetAxis("Mouse ScrollWheel") < 0) {
						editorCamera.Translate(0, 0, -1 * speedup);
					}
					if (Input.GetAxis("Mouse ScrollWheel") > 0) {
						editorCamera.Translate(0, 0, 1 * speedup);
					}
				}
			}
		}


		// Ctrl+E turns the full editor into the overlay; from the overlay or a closed editor it
		// opens the full editor.
		if (drawEditor == true && overlay == false) {
			//Ctrl+E to toggle overlay
			if (Input.GetKeyDown(KeyCode.E) && Input.GetKey(KeyCode.LeftControl)) {
				overlayEditor();
			}
		} else {
			if (Input.GetKeyDown(KeyCode.E) && Input.GetKey(KeyCode.LeftControl)) {
				EditorGui.Self.openEditor();
			}
		}
		
		//exit if not shown
		if (drawEditor == false) {
			return;
		}
		
		
		if (selectedTool != 0 || selectedSubTool != 0) {
			destroyMarker();
		}

        // Marker handling: R rotates by the toolbar step, and a left click places a copy unless
        // the marker has a CustomObjectPlacer, which then drives placement itself. Placement is
        // refused when the last raycast missed, since RaycastPoint's MinValue vector was written
        // to the marker, or when the grid reports an invalid cell.
        if (getMarker() != null && selectedSubTool == 0) {
			if (Input.GetKeyDown(KeyCode.R) == true && getMarker() != null) {
				getMarker().transform.rotation *= editorToolbar.getRotationAngle();
			}
			if (validMousePosition()) {
				// This reads the position set at the end of the previous frame, before this
				// frame's move below.
				if (getMarker().transform.position != Vector3.one * float.MinValue) {
					if(!editorGrid.enabled() || (editorGrid.enabled() && editorGrid.validPosition)) {
						CustomObjectPlacer placer = getMarker().GetComponent<CustomObjectPlacer>();
						if (placer != null) {
							placer.updateEditor();
                        } else if (Input.GetMouseButtonDown(0)) {
							placeMarker();
						}
					}
				}
			}



			if (getMarker() != null) {

                // With the grid on, the marker snaps to the grid point. Otherwise it goes to the
                // raycast point, and in Bottom mode it is lifted by the pivot's height above its
                // bounds' bottom. For example, a pivot at y 1 with bounds.min.y 0 lifts it by 1,
                // so its base rests on the surface.
                Vector3 point = RaycastPoint();
                if (editorGrid.enabled()) {
                    getMarker().transform.position = editorGrid.refreshPoint(Camera.main.transform.position);
                    editorGrid.setVisible(true);
                } else {
                    Bounds bounds = getMarker().CalculateBounds();
                    if (placeMode == PlaceMode.Bottom) {
                        point += Vector3.up * (getMarker().transform.position - bounds.min).y;
                    }
                    getMarker().transform.position = point;
                    editorGrid.setVisible(false);
                }
                getMarker().SendMessage("OnMarkerUpdate", SendMessageOptions.DontRequireReceiver);
            }
			
			// Escape clears the catalog choice as well as the marker, so no new preview appears.
			if (Input.GetKeyDown(KeyCode.Escape) && getMarker() != null) {
				gameObjectSelector.clearSelection();
				destroyMarker();
			}
		}

        if (selectedSubTool == 2) {
            if (editorGrid.enabled()) {
                editorGrid.refreshPoint(Camera.main.transform.position);
                editorGrid.setVisible(true);
            } else {
                editorGrid.setVisible(false);
            }
        }


		// Selection mode without a marker: R rotates the single selection, Delete removes the
		// selection, and left clicks pick objects.
		if (getMarker() == null && selectedTool == 0 && selectedSubTool == 0) {

			if(Input.GetKeyDown(KeyCode.R) == true && selectedObject != null) {
				selectedObject.transform.rotation *= editorToolbar.getRotationAngle();
			}

			if (Input.GetKeyDown(KeyCode.Delete)) {
                //safe selection list by copy
                GameObject[] objs = selectedObjects.ToArray();

                deselectGameObject();
                foreach(GameObject g in objs) {
					// Objects without a GamePrefab are treated as game units and removed through
					// their GameUnitConnector.
					GamePrefab prefab = g.GetComponent<GamePrefab>();
					if (prefab != null) {
						SceneManager.Self.RemoveGamePrefab(prefab, true);
					} else {
                        SceneManager.Self.RemoveGameUnit(g.GetComponent<GameUnitConnector>().gameUnit);
                    }
                }
			}

            // The grid is shown and handed to the gizmo for snapping when it is enabled. In 2D
            // this requires cells wider than 0.1.
            if (editorGrid.enabled() && (!twoDmode || editorGrid.cellWidth > 0.1f)) {
                if (selectedObjects.Count > 0) {

                    editorGrid.refreshPoint(Camera.main.transform.position);
                    gizmo.setGrid(editorGrid);


                } else if(Camera.main != null) {
                    editorGrid.refreshPoint(Camera.main.transform.position);
                }
                editorGrid.setVisible(true);
            } else {
                if (gizmo != null) {
                    gizmo.setGrid(null);
                }
                editorGrid.setVisible(false);
            }
			
			if (validMousePosition()) {
				if (Input.GetMouseButtonDown(0)) {
					
					// A gizmo handle hit takes priority over selecting. RaycastGameUnit returns
					// null on GamePrefab roots, so prefabs fall through to RaycastGamePrefab. A
					// miss clears the selection and notifies every extension.
					GameObject transformSelected = RaycastGizmo();
					if (transformSelected == null) {
                        GameUnitConnector guc = RaycastGameUnit();
                        GamePrefab gpc = RaycastGamePrefab();

                        if (guc != null) {
                            selectGameObject(guc.gameObject);
                        } else if (gpc != null) {
                            selectGameObject(gpc.gameObject);
                        } else {
                            deselectGameObject();
                            foreach(EditorExtension e in editorExtensions) {
                                e.onMouseDown();
                            }
                        }
					} else {
                        GizmoHandle g = transformSelected.GetComponent<GizmoHandle>();
                        if (g != null) {
                            g.OnMouseDown();
                        }
					}
				}
			}
		}

        // The gizmo is shown only in the selection subtool and is hidden, not destroyed,
        // elsewhere.
        if (gizmo != null && selectedTool == 0 && selectedSubTool == 0) {
            gizmo.addGizmo();
        } else if (gizmo != null) {
            gizmo.removeGizmo();
        }


		//camera navigation
		if (detachCamera) {
			// Speeds are in units per second: 15, or 100 with left Shift. E and Q move along world
			// up. WASD moves in camera space but is ignored while left Control is held, so Ctrl
			// shortcuts such as Ctrl+D do not also move the camera.
			float speed = 15 * Time.deltaTime;
			if (Input.GetKey(KeyCode.LeftShift)) {
				speed = 100 * Time.deltaTime;
			}
			//levitation
			if (Input.GetKey(KeyCode.E)) {
				editorCamera.Translate(0, 1 * speed, 0, Space.World);
			}
			if (Input.GetKey(KeyCode.Q)) {
				editorCamera.Translate(0, -1 * speed, 0, Space.World);
			}
			if (!Input.GetKey(KeyCode.LeftControl)) {
				if (Input.GetKey(KeyCode.W)) {
					editorCamera.Translate(0, 0, 1 * speed, Space.Self);
				}
				if (Input.GetKey(KeyCode.S)) {
					editorCamera.Translate(0, 0, -1 * speed, Space.Self);
				}
				if (Input.GetKey(KeyCode.A)) {
					editorCamera.Translate(-1 * speed, 0, 0, Space.Self);
				}
				if (Input.GetKey(KeyCode.D)) {
					editorCamera.Translate(1 * speed, 0, 0, Space.Self);
				}
			}
			
			// Middle mouse pans and turns off mouse look while held. The pan speed is 100 in 3D
			// and 40 × twoDzoom in 2D, so zoom 0.5 gives 20.
			if (Input.GetMouseButtonDown(2)) {
				panEnabled = true;
				editorCamera.GetComponent<MouseLook>().active = false;
			}
			if (!Input.GetMouseButton(2)) {
				panEnabled = false;
				// Releasing the middle button in overlay mode turns mouse look back on.
				if (overlay) {
					//in overlay the camera look has to be re-enabled
					editorCamera.GetComponent<MouseLook>().active = true;
				}
			}
			if (panEnabled) {
				float speedup = 100f;
				if (twoDmode) {
					speedup = 40 * twoDzoom;
				}
				editorCamera.Translate(new Vector3(-Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y"), 0) * Time.deltaTime * speedup);
			}
		
			//Mouse look
			if (!overlay) {
				// Right mouse look works only in the full editor, in 3D, and outside the logic
				// subtool: it turns on when the button is pressed and off once it is released.
				if (selectedTool != 0 ||selectedSubTool != 1) {
					if (!twoDmode) {
                        if (Input.GetMouseButtonDown(1)) {
							editorCamera.GetComponent<MouseLook>().active = true;
						}
						if (!Input.GetMouseButton(1)) {
							editorCamera.GetComponent<MouseLook>().active = false;
                        }
					}
				}
			}
		

		}

	}

    /// <summary>
    /// Creates a real object at the marker's pose from the selector's current choice and registers
    /// it for undo. The marker stays, so repeated clicks place more copies. Game units and scene
    /// prefabs get their label set to their ID, and the marker receives OnMarkerPlace with the new
    /// object.
    /// </summary>
    public void placeMarker() {
        GameObject placedObject = null;
        if (gameUnitMarker != null) {
            placedObject = gameUnitMarker;
			GameUnit placeGu = SceneManager.Self.AddGameUnit(gameObjectSelector.selectedGameUnitName,
				placedObject.transform.position, placedObject.transform.rotation, null, true);
			setGameUnitLabel(placeGu,
				placeGu.rpgUnit.objectStats["Generics"]["ID"].asString);
            // Placed objects get the layer helper applied and any moving root Rigidbody's velocity
            // cleared, so they stay where the marker was.
            layerHelper.apply(placeGu.gameObject);
            if (placeGu.gameObject.GetComponent<Rigidbody>() != null
                && !placeGu.gameObject.GetComponent<Rigidbody>().isKinematic) {
                placeGu.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
            gameUnitMarker.SendMessage("OnMarkerPlace", placeGu.gameObject, SendMessageOptions.DontRequireReceiver);

            undoQueue.registerPlaceGameUnit(placeGu.gameObject);
        } else if (gamePrefabMarker != null) {
            placedObject = gamePrefabMarker;
			GamePrefab gp = SceneManager.Self.AddGamePrefab(gameObjectSelector.selectedGamePrefab, placedObject.transform.position, placedObject.transform.rotation, false);
            layerHelper.apply(gp.gameObject);
            if (gp.GetComponent<Rigidbody>() != null) {
                gp.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
            Rigidbody[] rbs = gp.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in rbs) {
                rb.isKinematic = true;
            }
            gamePrefabMarker.SendMessage("OnMarkerPlace", gp.gameObject, SendMessageOptions.DontRequireReceiver);

            undoQueue.registerPlaceGamePrefab(gp.gameObject);
        } else if (scenePrefabMarker != null) {
            placedObject = scenePrefabMarker;
            GameObject pp = SceneManager.Self.AddScenePrefab(gameObjectSelector.selectedScenePrefab, placedObject.transform.position, placedObject.transform.rotation).gameObject;
            var pgu = pp.GetComponent<GameUnitConnector>().gameUnit;
            setGameUnitLabel(pgu, pgu.rpgUnit.objectStats["Generics"]["ID"].asString);
            layerHelper.apply(pp);
            if (pp.GetComponent<Rigidbody>() != null) {
                pp.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
            Rigidbody[] rbs = pp.GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rb in rbs) {
                rb.isKinematic = true;
            }
            scenePrefabMarker.SendMessage("OnMarkerPlace", pp);
            undoQueue.registerPlaceGameUnit(pp);
        }
    }

    /// <summary>
    /// Without a game camera the free camera is forced. On: the editor camera and its light turn
    /// on, and the game camera and its audio listener turn off. Off: the reverse happens, the
    /// editor closes, and the player is moved to where the editor camera was. Finally the editor
    /// camera copies the game camera's pose, so a later switch to the free camera starts from the
    /// player's view.
    /// </summary>
    public void freeCamera(bool enabled) {
        if (gameCamera == null) {
            //force free
            enabled = true;
        }
		detachCamera = enabled;
		if (enabled == true) {
			if (editorCamera.GetComponent<Light>() != null) {
				editorCamera.GetComponent<Light>().enabled = true;
			}
			editorCamera.GetComponent<Camera>().enabled = true;
			
			if (gameCamera != null) {
				gameCamera.GetComponent<Camera>().enabled = false;
                gameCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			}
            CameraManager.Self.setMainCamera("EditorCamera");
		} else {
			editorCamera.GetComponent<Camera>().enabled = false;
				if (editorCamera.GetComponent<Light>() != null) {
					editorCamera.GetComponent<Light>().enabled = false;
				}
				gameCamera.GetComponent<Camera>().enabled = true;
                gameCamera.gameObject.GetComponent<AudioListener>().enabled = true;
                CameraManager.Self.setMainCamera("GameCamera");
            closeEditor();

            if (PlayerManager.Self != null) {
                PlayerManager.Self.transform.position = editorCamera.transform.position;
            }
		}

		if (gameCamera != null) {
			editorCamera.position = gameCamera.transform.position;
			editorCamera.rotation = gameCamera.transform.rotation;
		}
	}

	/// <summary>
	/// Shows the editor, disables the player controller and restores the system cursor. In
	/// free-camera mode mouse look is turned off so the mouse can work the GUI.
	/// </summary>
	public void openEditor() {
		drawEditor = true;
		/*Activate online mouse */
        if (PlayerManager.Self != null) {
            PlayerManager.Self.disableController(true);
        }
		MouseManager.Self.customPointer = false;
		MouseManager.Self.ShowCursor();
		
		if (aiEditor != null) {
			aiEditor.showOptionWindow = true;
		}
		
		if (detachCamera) {
			editorCamera.GetComponent<MouseLook>().active = false;
		}

		overlay = false;
    }
	/// <summary>
	/// Hides the editor and the grid. The player controller is re-enabled only when the game camera
	/// is active. In overlay mode the marker is kept and the logic option window is hidden. In
	/// free-camera mode mouse look is turned back on.
	/// </summary>
	public void closeEditor() {
        //close all

        if (gizmo != null) {
            gizmo.removeGizmo();
        }

		editorGrid.setVisible(false);

		drawEditor = false;
		if (PlayerManager.Self != null && !detachCamera) {
            PlayerManager.Self.disableController(false);
        }

        MouseManager.Self.customPointer = true;
        MouseManager.Self.HideCursor();
		if (!overlay) {
			destroyMarker();
		}

        if (aiEditor != null && overlay) {
			aiEditor.showOptionWindow = false;
		}
		
		if (detachCamera) {
			editorCamera.GetComponent<MouseLook>().active = true;
		}
    }
	/// <summary>
	/// overlay is set before closeEditor so the marker survives, then drawEditor is turned back on.
	/// FocusControl with an empty name removes keyboard focus from any text field, so keys go to
	/// camera movement.
	/// </summary>
	public void overlayEditor() {
		overlay = true;
		closeEditor();
		drawEditor = true;
		if (aiEditor != null) {
			aiEditor.showOptionWindow = false;
		}
		if (detachCamera) {
			editorCamera.GetComponent<MouseLook>().active = true;
		}
		GUI.FocusControl(string.Empty);
	}


	/// <summary>
	/// Ignores triggers, gizmo handles and splines within 10000 units. A miss returns a vector of
	/// float.MinValue, which Update checks before placing.
	/// </summary>
	public Vector3 RaycastPoint() 
	{
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;


        int triggersMask = 1 << GameOptions.triggersLayer;
        int axisGizmoLayer = 1 << GameOptions.gizmoLayer;
        int splinesMask = 1 << GameOptions.splinesLayer;
        int layerMask = triggersMask | axisGizmoLayer | splinesMask;
        if (Physics.Raycast(mouseRay, out hit, 10000f, ~layerMask)) {
			return hit.point;
		}
		return Vector3.one * float.MinValue;
	}

    /// <summary>
    /// Returns the hit relative to point. On a miss it returns −Vector3.one − point, because the
    /// fallback below is offset the same way.
    /// </summary>
    public Vector3 RaycastPlane(Vector3 point, Vector3 direction) {
        return RaycastPlane(Camera.main.ScreenPointToRay(Input.mousePosition), point, direction) - point;
    }
    public Vector3 RaycastPlane(Ray ray, Vector3 point, Vector3 direction)
    {
        // direction is the plane normal. Plane.Raycast is false for a ray parallel to the plane or
        // one pointing away from it, and then the fallback −Vector3.one is returned.
        Plane plane = new Plane(direction, point);
        float hit;
        
        if (plane.Raycast (ray, out hit)) {
            Vector3 hitPoint = ray.GetPoint(hit);
            return hitPoint;
        }
        return -Vector3.one;
    }
	
	/// <summary>
	/// Hits the default layer plus editorRaycastMask, and the trigger and spline layers only while
	/// gizmos are shown. The hit is resolved to its root; roots with a GamePrefab return null so
	/// RaycastGamePrefab handles them. When no 3D collider is hit, a 2D collider under the mouse's
	/// world point is tried.
	/// </summary>
	public GameUnitConnector RaycastGameUnit() {
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        int defaultLayer = 1 << GameOptions.defaultLayer;
        int triggersMask = 1 << GameOptions.triggersLayer;
        int splinesMask = 1 << GameOptions.splinesLayer;

        //Gizmos
        int layerMask = defaultLayer;
        if (showGizmos) {
            layerMask |= triggersMask | splinesMask;
        }

        if (Physics.Raycast(mouseRay, out hit, 10000f, layerMask | (int)GameOptions.Self.editorRaycastMask)) {
            Transform root = SceneManager.Self.GetRootGameObject(hit.collider.transform);
            if (root == null || root.GetComponent<GamePrefab>() != null) {
                return null;
            }
            return root.GetComponent<GameUnitConnector>();
        } else {
            Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (col != null) {
                Transform root = SceneManager.Self.GetRootGameObject(col.transform);
                if (root == null || root.GetComponent<GamePrefab>() != null) {
                    return null;
                }
                return root.GetComponent<GameUnitConnector>();
            }
        }
        return null;
    }
    /// <summary>
    /// Same layers and 2D fallback as RaycastGameUnit, but returns the root's GamePrefab, or null
    /// when the root has none.
    /// </summary>
    public GamePrefab RaycastGamePrefab()
    {
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;


        int defaultLayer = 1 << GameOptions.defaultLayer;
        int triggersMask = 1 << GameOptions.triggersLayer;
        int splinesMask = 1 << GameOptions.splinesLayer;

        //Gizmos
        int layerMask = defaultLayer;
        if (showGizmos) {
            layerMask |= triggersMask | splinesMask;
        }

        if (Physics.Raycast(mouseRay, out hit, 10000f, layerMask | (int)GameOptions.Self.editorRaycastMask)) {
            Transform root = SceneManager.Self.GetRootGameObject(hit.collider.transform);
            if (root == null) {
                return null;
            }
            return root.GetComponent<GamePrefab>();
        } else {
            Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (col != null) {
                Transform root = SceneManager.Self.GetRootGameObject(col.transform);
                if (root == null) {
                    return null;
                }
                return root.GetComponent<GamePrefab>();
            }
        }
        return null;
    }
	/// <summary>
	/// Only the gizmo layer is tested. The root object is returned, and Update looks for a
	/// GizmoHandle on it.
	/// </summary>
	public GameObject RaycastGizmo()
	{
		Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		int axisGizmoLayer = 1 << GameOptions.gizmoLayer;

		int layerMask = axisGizmoLayer;
		
		if (Physics.Raycast(mouseRay, out hit, 10000f, layerMask)) {
            Transform root = SceneManager.Self.GetRootGameObject(hit.collider.transform);
            if (root == null) {
                return null;
            }
            return root.gameObject;
        }
		return null;
	}

    /// <summary>
    /// Adds the grid position back after RaycastPlane subtracted it, giving an absolute hit point,
    /// or exactly −Vector3.one on a miss.
    /// </summary>
    public Vector3 RaycastGrid() {
        return RaycastPlane(editorGrid.position, editorGrid.direction) + editorGrid.position; 
    }

    /// <summary>
    /// Each marker kind is freed the way it was created: the unit through GameUnitFactory, the
    /// prefab with DestroyImmediate so it is gone within this frame, and the scene prefab through
    /// SceneManager. Calling it with no marker does nothing.
    /// </summary>
    public void destroyMarker() {
        if (gameUnitMarker != null) {
            GameUnitFactory.freeGameUnit(gameUnitMarker.GetComponent<GameUnitConnector>().gameUnit, false, false);
            gameUnitMarker = null;
        }
        if (gamePrefabMarker != null) {
            DestroyImmediate(gamePrefabMarker);
            gamePrefabMarker = null;
        }
        if (scenePrefabMarker != null) {
            SceneManager.Self.RemoveGameUnit(scenePrefabMarker.GetComponent<GameUnitConnector>().gameUnit);
            scenePrefabMarker = null;
        }
    }

    /// <summary>
    /// Without left Control and with clearList true, the previous selection is cleared first.
    /// Children of a scene prefab are redirected to the prefab root, unless they are logic dummies.
    /// With left Control, clicking an already selected object removes it. Selecting an object
    /// already in the list only rebuilds the gizmo.
    /// </summary>
    public void selectGameObject(GameObject obj, bool clearList = true) {

        deselectGameObject(!Input.GetKey(KeyCode.LeftControl) && clearList);

		GameUnitConnector guc = obj.GetComponent<GameUnitConnector>();
        ScenePrefab sp = SceneManager.Self.GetRootScenePrefab(obj.transform);
        if (sp != null) {
			if (guc == null || guc.gameUnit.gameUnitID != "LogicEngineDummy") {
                obj = sp.gameObject;
			}
		}

        //Toggle selection if CONTROL
        if (Input.GetKey(KeyCode.LeftControl) && selectedObjects.Contains(obj)) {
            obj.SendMessage("OnEditorDeselection", SendMessageOptions.DontRequireReceiver);
            Destroy(obj.GetComponent<ObjectOverlay>());
            selectedObjects.Remove(obj);
            activeGizmo();
            return;
        } else if (selectedObjects.Contains(obj)) {
            activeGizmo();
            return;
        }
        //Then select
        obj.SendMessage("OnEditorSelection", SendMessageOptions.DontRequireReceiver);
        // ObjectOverlay is added on selection and destroyed on deselection, which keeps them
        // paired.
        selectedObjects.Add(obj);
        obj.AddComponent<ObjectOverlay>();

        // The inspector, AI editor and stat inspector are built only for a single selection and
        // are cleared for multiple ones.
        if (selectedObject != null) {
            objectInspector = new GUIGameObjectInspector(selectedObject);
        } else {
            objectInspector = null;
        }
        activeGizmo();

        //only if a single object ware selected...
        guc = null;
        if (selectedObject != null) {
            guc = selectedObject.GetComponent<GameUnitConnector>();
        }
        if (selectedObject != null && guc != null) {
            if (guc.logicGraph != null) {

                // Editors are cached per connector, so reselecting a unit reuses its existing
                // LogicEngineEditor.
                if (aiEditors.ContainsKey(guc)) {
                    aiEditor = aiEditors[guc];
                } else {
                    aiEditor = new LogicEngineEditor(guc.logicGraph, guc);
                    aiEditors.Add(guc, aiEditor);
                }
				aiEditor.debug = true;
				aiEditor.optionsWindow.optionsWinRect.y = 35;
				if (obj.name == "LogicEngineDummy") {
					//cut out save as dialog
					aiEditor.disableSaveAs = true;
				}
            } else {
                //hide editor window
                aiEditor = null;
			}

            if (guc.gameUnit.rpgUnit != null) {
                statInspector = new GUIStatsInspector(guc.gameUnit);
				statInspector.windowRect.y = 35;
			} else {
                statInspector = null;
			}
        } else {
            aiEditor = null;
            statInspector = null;
        }

        sceneHierarchy.onSelection();
    }
    /// <summary>
    /// The gizmo, inspectors and AI editor are always dropped, even when the list is kept, so
    /// selectGameObject can rebuild them. Only with clearList are objects sent OnEditorDeselection
    /// and their overlays removed.
    /// </summary>
    public void deselectGameObject(bool clearList = true) {
        disableGizmo();
        objectInspector = null;
        statInspector = null;
        aiEditor = null;
        if (clearList == true) {
            foreach (GameObject obj in selectedObjects) {
                obj.SendMessage("OnEditorDeselection", SendMessageOptions.DontRequireReceiver);
                Destroy(obj.GetComponent<ObjectOverlay>());
            }
            selectedObjects.Clear();
        }
        sceneHierarchy.onSelection();
    }


	/// <summary>
	/// The gizmo goes on the first selected object, and the others are added as extra targets.
	/// Nothing happens when a gizmo already exists, which is why disableGizmo runs first on every
	/// selection change.
	/// </summary>
	void activeGizmo() {
        if (selectedObjects.Count >= 1 && gizmo == null) {
            gizmo = selectedObjects[0].AddComponent<Gizmo>();
            gizmo.setType(gizmoType);
            gizmo.localSpace = localSpace;

            for (int i = 1; i < selectedObjects.Count; i++) {
                gizmo.addTarget(selectedObjects[i].transform);
            }
        }
    }
	void disableGizmo() {
        if (selectedObjects.Count >= 1 && gizmo != null) {
            gizmo.removeGizmo();
            DestroyImmediate(gizmo);
            gizmo = null;
        }
    }



    /// <summary>
    /// The object's colliders are moved out of the way so the downward ray from its position does
    /// not hit the object itself. Only the default layer can be hit, and the root's original layer
    /// is restored afterwards. If the pivot is already below the surface, nothing is hit and the
    /// object stays put.
    /// </summary>
    public void snapSelectionToFloor() {
        if (selectedObject != null) {
            int layer = selectedObject.layer;
            selectedObject.DisableColliders(GameOptions.ignoreRaycastLayer);
            Ray ray = new Ray(selectedObject.transform.position, -Vector3.up);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 10000f, 1 << GameOptions.defaultLayer)) {
                selectedObject.transform.position = hit.point;
            }
            selectedObject.EnableColliders(layer);
        }
    }
    public void cloneSelection() {
        //saving in memory all clones, and remove old selection ... is neede to avoid error mess
        List<GameObject> clones = new List<GameObject>();
        foreach (GameObject obj in selectedObjects) {
            clones.Add(SceneManager.Self.cloneObject(obj));
        }
        deselectGameObject();
        foreach (GameObject clone in clones) {
            // The clones are selected with clearList false so they accumulate. The old selection
            // was already cleared, so only the clones end up selected.
            selectGameObject(clone, false);
        }
    }

    /// <summary>
    /// 2D uses grid axis 2 with snapping on, 1-unit cells and an orthographic camera; the camera
    /// eases to z = −20, keeping x and y, and to the identity rotation that faces +Z. 3D restores
    /// axis 0, no snapping and perspective, but leaves the camera pose as it is.
    /// </summary>
    public void set2Dmode(bool enabled) {
        twoDmode = enabled;
        if (twoDmode) {
            editorGrid.currentMode = 2;
            editorGrid.snapOnGrid = true;
            editorGrid.set2Dmode(true);
            editorGrid.cellWidth = 1;
            editorCamera.GetComponent<CameraSwitcher>().toOrtho(0.8f);
            Easing.easeToPosition(editorCamera, editorCamera.position,
                new Vector3(editorCamera.position.x, editorCamera.position.y, -20), 1, EasingType.Linear, Space.World, RenderTimerType.UnityUpdate);
            Easing.easeToRotation(editorCamera, editorCamera.rotation,
                Quaternion.Euler(0, 0, 0), 1, EasingType.Linear, Space.World, RenderTimerType.UnityUpdate);
        } else {
            editorGrid.cellWidth = 1;
            editorGrid.currentMode = 0;
            editorGrid.snapOnGrid = false;
            editorGrid.set2Dmode(false);
            editorCamera.GetComponent<CameraSwitcher>().toPerspective(0.8f);
        }
    }

    /// <summary>
    /// Cleared on reset, TRY and STOP, and filled only through registerExternalGameUnit.
    /// </summary>
    public List<GameUnit> externalGameUnits = new List<GameUnit>();
    public void registerExternalGameUnit(GameUnit gu) {
        externalGameUnits.Add(gu);
    }
    /// <summary>
    /// The camera is placed at the distance where a sphere around the bounds fits its view. A 2×2×1
    /// box has diagonal 3 and radius 1.5. The second angle, 2·atan(tan(fov/2)·aspect), is the
    /// horizontal field of view; with 60° at 16:9 it is about 91.5°, so the smaller, 60°, is used,
    /// giving 1.5 / sin 30° = 3. The camera eases to the centre plus 3 on +Z, looking back at it.
    /// </summary>
    public void FocusCameraOnGameObject(GameObject go) {
        Camera c = editorCamera.GetComponent<Camera>();
        gizmo.removeGizmo();
        //Calculates the distance from the objects center to it's expected position
        Bounds bounds = go.CalculateBounds();
        Vector3 meshSize = bounds.size;
        float meshRadius = meshSize.magnitude / 2;
        float vFov = 2 * Mathf.Atan(Mathf.Tan(c.fieldOfView * Mathf.Deg2Rad / 2) * c.aspect) * Mathf.Rad2Deg;
        float fov = Mathf.Min(c.fieldOfView, vFov);
        float distance = meshRadius/Mathf.Sin(fov * Mathf.Deg2Rad / 2);
        Vector3 newPos = new Vector3(bounds.center.x, bounds.center.y, bounds.center.z + distance);
		Easing.easeToPosition(c.transform, c.transform.position, newPos, .4f, EasingType.Linear, Space.World, RenderTimerType.UnityUpdate);
        if (c.orthographic) {
            // Orthographic cameras take the radius as their half-height instead, since distance
            // does not change their framing.
            c.orthographicSize = meshRadius;
        }

		Easing.easeToRotation(c.transform, c.transform.rotation, Quaternion.LookRotation(bounds.center - newPos), .4f, EasingType.Linear, Space.World, RenderTimerType.UnityUpdate);
    }
}
