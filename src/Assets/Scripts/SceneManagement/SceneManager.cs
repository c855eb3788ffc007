using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using GenericUtilities;

/// <summary>
/// SceneManager keeps the scene's bookkeeping: the game units and game prefabs spawned in it, who is parented to whom,
/// the units registered by category, and the listeners (the network game) told of every change.
/// It loads scenes (StreamingAssets/*.scene, a serialized SceneData) spread over frames with progress, waits for the
/// loading processes other systems register (the level generator), and saves the scene back for the editor.
/// </summary>
public class SceneManager : MonoBehaviour {

	public delegate void PostSpawnGameUnitSetup(GameUnit spawnedGameUnit);
	public delegate void PostSpawnGamePrefabSetup(GamePrefab spawnedGamePrefab);
	public delegate void OnLoadProgress(float progress);
	public delegate void OnLoadComplete();

	public class ParentDescriptor {
		public SceneObjectType parentType;
		public GamePrefab gamePrefab;
		public GameUnit gameUnit;
	}

	//a job that keeps the scene loading until its status (0..1) reaches 1
	public class LoadingProcess {
		public float status;
	}

	private static SceneManager _self;

	public static SceneManager Self {
		get { return _self; }
	}

	public static void Create() {
		if (_self != null) return;
		GameObject go = new GameObject("SceneManager");
		DontDestroyOnLoad(go);
		_self = go.AddComponent<SceneManager>();
	}

	public List<GameUnit> gameUnits = new List<GameUnit>();
	public List<GamePrefab> gamePrefabs = new List<GamePrefab>();
	public Dictionary<SceneObject, ParentDescriptor> gameObjectsParents = new Dictionary<SceneObject, ParentDescriptor>();

	private Dictionary<string, List<GameUnitConnector>> registeredGameUnits = new Dictionary<string, List<GameUnitConnector>>();
	private List<ISceneManagerListener> listeners = new List<ISceneManagerListener>();
	private List<LoadingProcess> loadingProcesses = new List<LoadingProcess>();
	private SceneData loadedSceneData;

	void OnDestroy() {
		if (_self == this) _self = null;
	}

	#region game units
	public GameUnit AddGameUnit(string id, Vector3 pos, Quaternion rot, PostSpawnGameUnitSetup setup = null, bool enforceUniqueId = false) {
		GameUnit gu = GameUnitFactory.instantiateGameUnit(id, pos, rot);
		if (gu == null) return null;
		if (enforceUniqueId) gu.rpgUnit.objectStats["Generics"]["ID"].asString = getFreeRpgunitId(id);
		gameUnits.Add(gu);
		if (setup != null) setup(gu);
		foreach (ISceneManagerListener l in listeners) l.addGameUnit(gu);
		return gu;
	}

	public void RemoveGameUnit(GameUnit gu, bool immediate = false) {
		if (gu == null) return;
		gameUnits.Remove(gu);
		if (gu.connector != null) {
			forgetParenting(gu.connector);
			foreach (List<GameUnitConnector> category in registeredGameUnits.Values) category.Remove(gu.connector);
		}
		foreach (ISceneManagerListener l in listeners) l.removeGameUnit(gu);
		GameUnitFactory.freeGameUnit(gu, false, immediate);
	}

	public GameUnit getRpgUnit(string id) {
		foreach (GameUnit gu in gameUnits) {
			if (gu.rpgUnit != null && gu.checkStat("Generics", "ID") && gu.rpgUnit.objectStats["Generics"]["ID"].asString == id)
				return gu;
		}
		return null;
	}

	//the given id, or the id followed by the first free number
	public string getFreeRpgunitId(string id) {
		string freeId = id;
		for (int i = 1; getRpgUnit(freeId) != null; i++) freeId = id + "_" + i;
		return freeId;
	}

	public GameUnitConnector[] getRpgUnits() {
		List<GameUnitConnector> connectors = new List<GameUnitConnector>();
		foreach (GameUnit gu in gameUnits) {
			if (gu.connector != null) connectors.Add(gu.connector);
		}
		return connectors.ToArray();
	}

	public void registerGameUnit(GameUnitConnector connector, string category) {
		if (!registeredGameUnits.ContainsKey(category)) registeredGameUnits[category] = new List<GameUnitConnector>();
		if (!registeredGameUnits[category].Contains(connector)) registeredGameUnits[category].Add(connector);
	}

	public void deregisterGameUnit(GameUnitConnector connector, string category) {
		if (registeredGameUnits.ContainsKey(category)) registeredGameUnits[category].Remove(connector);
	}

	public GameUnitConnector[] getRegisteredGameunits(string category) {
		if (!registeredGameUnits.ContainsKey(category)) return null;
		return registeredGameUnits[category].ToArray();
	}

	//the unit of the category whose logic id (or object name) is the given one
	public GameUnitConnector getRegisteredGameUnit(string name, string category) {
		if (!registeredGameUnits.ContainsKey(category)) return null;
		foreach (GameUnitConnector c in registeredGameUnits[category]) {
			if (c.name == name || (c.gameUnit != null && c.gameUnit.checkStat("Generics", "ID") && c.gameUnit.rpgUnit.objectStats["Generics"]["ID"].asString == name))
				return c;
		}
		return null;
	}

	public void resumeLogic() {
		foreach (GameUnit gu in gameUnits) {
			if (gu.connector != null) gu.connector.resumeAi();
		}
	}
	#endregion

	#region game prefabs and scene prefabs
	public GamePrefab AddGamePrefab(string name, Vector3 pos) {
		return AddGamePrefab(name, pos, Quaternion.identity);
	}

	//a pooled instance of the prefab at Resources/name
	public GamePrefab AddGamePrefab(string name, Vector3 pos, Quaternion rot, PostSpawnGamePrefabSetup setup = null) {
		return registerGamePrefab(ResourceManager.loadAndInstantiateGameObject(name, pos, rot), setup);
	}

	//an instance of the given prefab: pooled under its name, or a plain copy
	public GamePrefab AddGamePrefab(Object prefab, Vector3 pos, Quaternion rot, bool pooled = true) {
		GameObject go;
		if (pooled) {
			ResourceManager.preloadGameObject(prefab.name, (GameObject)prefab);
			go = ResourceManager.loadAndInstantiateGameObject(prefab.name, pos, rot);
		} else {
			go = (GameObject)Instantiate(prefab, pos, rot);
			go.name = prefab.name;
		}
		return registerGamePrefab(go, null);
	}

	private GamePrefab registerGamePrefab(GameObject go, PostSpawnGamePrefabSetup setup) {
		GamePrefab gp = go.GetComponent<GamePrefab>();
		if (gp == null) gp = go.AddComponent<GamePrefab>();
		gamePrefabs.Add(gp);
		if (setup != null) setup(gp);
		foreach (ISceneManagerListener l in listeners) l.addGamePrefab(gp);
		return gp;
	}

	public void RemoveGamePrefab(GamePrefab gp, bool immediate = false) {
		//a prefab removed already (recycled twice, or freed with the scene) is left alone
		if (gp == null || !gamePrefabs.Remove(gp)) return;
		forgetParenting(gp);
		foreach (ISceneManagerListener l in listeners) l.removeGamePrefab(gp);
		if (gp.gameUnit != null) {
			gameUnits.Remove(gp.gameUnit);
			GameUnitFactory.freeGameUnit(gp.gameUnit, true, immediate);
			gp.gameUnit = null;
		}
		PooledObjectControllerBehaviour pooled = gp.GetComponent<PooledObjectControllerBehaviour>();
		if (pooled != null && pooled.controller != null) ResourceManager.freeGameObject(gp.gameObject);
		else if (immediate) DestroyImmediate(gp.gameObject);
		else Destroy(gp.gameObject);
	}

	//a "ScenePrefab" unit holding the objects of the scene file, whose logic ids get the unit's id as prefix
	public ScenePrefab AddScenePrefab(string file, Vector3 pos, Quaternion rot) {
		GameUnit root = AddGameUnit("ScenePrefab", pos, rot, null, true);
		if (root == null) return null;
		return loadScenePrefab(root, file);
	}

	private ScenePrefab loadScenePrefab(GameUnit root, string file) {
		ScenePrefab sp = root.gameObject.GetComponent<ScenePrefab>();
		if (sp == null) sp = root.gameObject.AddComponent<ScenePrefab>();
		sp.sceneFile = file;
		StartCoroutine(loadScene(sceneFile(file), null, root.rpgUnit.objectStats["Generics"]["ID"].asString, root.gameObject, float.MaxValue, null, null));
		return sp;
	}

	//the outermost scene prefab holding the object
	public ScenePrefab GetRootScenePrefab(Transform t) {
		ScenePrefab root = null;
		for (; t != null; t = t.parent) {
			ScenePrefab sp = t.GetComponent<ScenePrefab>();
			if (sp != null) root = sp;
		}
		return root;
	}

	//the scene object (unit or prefab) a part belongs to, or the top of its hierarchy
	public Transform GetRootGameObject(Transform t) {
		for (Transform p = t; p != null; p = p.parent) {
			if (p.GetComponent<SceneObject>() != null) return p;
		}
		return t.root;
	}

	//a copy of a scene object, made as saving and loading it would
	public GameObject cloneObject(GameObject obj) {
		GameUnitConnector connector = obj.GetComponent<GameUnitConnector>();
		GamePrefab gp = obj.GetComponent<GamePrefab>();
		if (gp != null) return new GamePrefabEditorSavedata(gp).instantiate(true).gameObject;
		if (connector != null) return new GameUnitEditorSavedata(connector.gameUnit).instantiate(true).gameObject;
		return (GameObject)Instantiate(obj, obj.transform.position, obj.transform.rotation);
	}
	#endregion

	#region parenting
	public void ParentTo(SceneObject obj, GameObject parent) {
		if (obj == null || parent == null) return;
		ParentDescriptor des = new ParentDescriptor();
		GamePrefab gp = parent.GetComponent<GamePrefab>();
		GameUnitConnector connector = parent.GetComponent<GameUnitConnector>();
		if (gp != null) {
			des.parentType = SceneObjectType.GamePrefab;
			des.gamePrefab = gp;
		} else if (connector != null) {
			des.parentType = SceneObjectType.GameUnit;
			des.gameUnit = connector.gameUnit;
		} else return;
		obj.transform.parent = parent.transform;
		gameObjectsParents[obj] = des;
		foreach (ISceneManagerListener l in listeners) {
			if (gp != null) l.parentTo(obj, gp);
			else l.parentTo(obj, des.gameUnit);
		}
	}

	public void unparentObject(SceneObject obj) {
		if (obj == null) return;
		gameObjectsParents.Remove(obj);
		obj.transform.parent = null;
		foreach (ISceneManagerListener l in listeners) l.unparent(obj);
	}

	//drops the object's parenting and that of its children, which stay where they are
	private void forgetParenting(SceneObject obj) {
		gameObjectsParents.Remove(obj);
		List<SceneObject> children = new List<SceneObject>();
		foreach (KeyValuePair<SceneObject, ParentDescriptor> pair in gameObjectsParents) {
			if (pair.Value.gamePrefab == obj || (pair.Value.gameUnit != null && pair.Value.gameUnit.connector == obj)) children.Add(pair.Key);
		}
		foreach (SceneObject child in children) unparentObject(child);
	}
	#endregion

	#region listeners and messages
	public void addSceneListener(ISceneManagerListener listener) {
		listeners.Add(listener);
	}

	public void removeSceneListener(ISceneManagerListener listener) {
		listeners.Remove(listener);
	}

	//calls the method on every component of the object and its parts, active or not, leaving out the scene
	//objects parented to it, which get their own call
	public void broadcastMessage(GameObject go, string message, SavedataProperties properties) {
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) {
			if (GetRootGameObject(mb.transform) != go.transform) continue;
			MethodInfo method = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[] { typeof(SavedataProperties) }, null);
			if (method != null) method.Invoke(mb, new object[] { properties });
		}
	}
	#endregion

	#region loading and saving
	public void registerLoadingProcess(LoadingProcess process) {
		loadingProcesses.Add(process);
	}

	//the data of the scene loaded; a scene not loaded from a file starts from the ambient and fog in force
	public SceneData getLoadedSceneData() {
		if (loadedSceneData == null) {
			loadedSceneData = new SceneData();
			loadedSceneData.ambientLightColor.Set(RenderSettings.ambientLight);
			loadedSceneData.fog = RenderSettings.fog;
			loadedSceneData.fogColor = new SerializableColor();
			loadedSceneData.fogColor.Set(RenderSettings.fogColor);
			loadedSceneData.fogMode = RenderSettings.fogMode;
			loadedSceneData.fogDensity = RenderSettings.fogDensity;
			loadedSceneData.linearFogStart = RenderSettings.fogStartDistance;
			loadedSceneData.linearFogEnd = RenderSettings.fogEndDistance;
		}
		return loadedSceneData;
	}

	//empties the scene; the cameras made for it (the editor's, the logic's) and its engine scene go with it
	public void freeScene() {
		if (CameraManager.Self != null) CameraManager.Self.reset();
		foreach (GamePrefab gp in gamePrefabs.ToArray()) RemoveGamePrefab(gp, true);
		//a unit freed takes its own along (a character its equipment): those are not freed twice
		foreach (GameUnit gu in gameUnits.ToArray()) if (gameUnits.Contains(gu)) RemoveGameUnit(gu, true);
		gameObjectsParents.Clear();
		registeredGameUnits.Clear();
		loadingProcesses.Clear();
		loadedSceneData = null;
		//the pooled objects it freed go with it: the next scene starts its objects anew
		foreach (HashSet<PooledObjectController> free in ResourceManager.freeGameObjectPool.Values) {
			foreach (PooledObjectController pooled in free) if (pooled.obj != null) Destroy(pooled.obj);
			free.Clear();
		}
		//the engine scene the game scene was built upon goes too: its root object
		GameObject unityScene = GameObject.Find("Scene");
		if (unityScene != null) DestroyImmediate(unityScene);
	}

	//the engine scene the game scene is built upon; its root object goes to the given position
	public void LoadUnityScene(string unityScene, string rootName, float x, float y, float z) {
		getLoadedSceneData().scene = unityScene;
		if (string.IsNullOrEmpty(unityScene)) return;
		UnityEngine.SceneManagement.SceneManager.LoadScene(unityScene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		StartCoroutine(placeUnitySceneRoot(rootName, new Vector3(x, y, z)));
	}

	IEnumerator placeUnitySceneRoot(string rootName, Vector3 pos) {
		yield return null;
		GameObject root = GameObject.Find(rootName);
		if (root != null) root.transform.position = pos;
	}

	public void Load(string file, string[] statGroupsToLoad, string prefix, GameObject parent, OnLoadProgress onProgress, OnLoadComplete onComplete) {
		freeScene();
		StartCoroutine(loadScene(sceneFile(file), statGroupsToLoad, prefix, parent, float.MaxValue, onProgress, onComplete));
	}

	//loads the scene beside what is there, working at most timeSlice seconds a frame
	public void LoadAdditive(string file, string[] statGroupsToLoad, string prefix, float timeSlice, OnLoadProgress onProgress, OnLoadComplete onComplete) {
		StartCoroutine(loadScene(sceneFile(file), statGroupsToLoad, prefix, null, timeSlice, onProgress, onComplete));
	}

	public void Save(string file) {
		SceneData data = getLoadedSceneData();
		List<GameUnit> units = new List<GameUnit>();
		List<GamePrefab> prefabs = new List<GamePrefab>();
		foreach (GameUnit gu in gameUnits) {
			if (gu.gameObject != null && savedWithScene(gu.gameObject)) units.Add(gu);
		}
		foreach (GamePrefab gp in gamePrefabs) {
			if (gp.save && savedWithScene(gp.gameObject)) prefabs.Add(gp);
		}
		data.gameUnits = new GameUnitEditorSavedata[units.Count];
		for (int i = 0; i < units.Count; i++) data.gameUnits[i] = new GameUnitEditorSavedata(units[i]);
		data.gamePrefabs = new GamePrefabEditorSavedata[prefabs.Count];
		for (int i = 0; i < prefabs.Count; i++) data.gamePrefabs[i] = new GamePrefabEditorSavedata(prefabs[i]);

		List<GameObjectParentEditorSavedata> parents = new List<GameObjectParentEditorSavedata>();
		foreach (KeyValuePair<SceneObject, ParentDescriptor> pair in gameObjectsParents) {
			GameObjectParentEditorSavedata p = new GameObjectParentEditorSavedata();
			GamePrefab childPrefab = pair.Key as GamePrefab;
			GameUnitConnector childConnector = pair.Key as GameUnitConnector;
			p.objectType = childPrefab != null ? SceneObjectType.GamePrefab : SceneObjectType.GameUnit;
			p.objectI = childPrefab != null ? prefabs.IndexOf(childPrefab) : (childConnector != null ? units.IndexOf(childConnector.gameUnit) : -1);
			p.parentType = pair.Value.parentType;
			p.parentI = pair.Value.parentType == SceneObjectType.GamePrefab ? prefabs.IndexOf(pair.Value.gamePrefab) : units.IndexOf(pair.Value.gameUnit);
			if (p.objectI >= 0 && p.parentI >= 0) parents.Add(p);
		}
		data.gameObjectsParents = parents.ToArray();

		//the editor reopens the scene where its camera was
		Transform editorCamera = CameraManager.Self != null ? CameraManager.Self.getCamera("EditorCamera") : null;
		if (editorCamera != null) {
			data.editorCameraPosition = new SerializableVector3();
			data.editorCameraPosition.Set(editorCamera.position);
			data.editorCameraRotation = new SerializableVector3();
			data.editorCameraRotation.Set(editorCamera.rotation.eulerAngles);
		}

		string path = Application.streamingAssetsPath + "/" + sceneFile(file);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (FileStream fs = File.Create(path)) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new VersionDeserializationBinder();
			bf.Serialize(fs, data);
		}
	}

	//objects inside a scene prefab are saved with its file, not with the scene holding it
	private bool savedWithScene(GameObject go) {
		ScenePrefab sp = GetRootScenePrefab(go.transform);
		return sp == null || sp.gameObject == go;
	}

	//the scene is in place: its objects (the level generator, spawn points, interest points) take it from here
	private static void sceneLoaded(SceneObject[] units, SceneObject[] prefabs) {
		foreach (SceneObject obj in units) if (obj != null) obj.SendMessage("OnSceneLoaded", SendMessageOptions.DontRequireReceiver);
		foreach (SceneObject obj in prefabs) if (obj != null) obj.SendMessage("OnSceneLoaded", SendMessageOptions.DontRequireReceiver);
	}

	private static string sceneFile(string file) {
		return file.EndsWith(".scene") ? file : file + ".scene";
	}

	IEnumerator loadScene(string file, string[] statGroupsToLoad, string prefix, GameObject parent, float timeSlice, OnLoadProgress onProgress, OnLoadComplete onComplete) {
		SceneData data;
		using (FileStream fs = File.OpenRead(Application.streamingAssetsPath + "/" + file)) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new VersionDeserializationBinder();
			data = (SceneData)bf.Deserialize(fs);
		}
		if (parent == null) {
			loadedSceneData = data;
			RenderSettings.ambientLight = data.ambientLightColor.ToColor();
			RenderSettings.fog = data.fog;
			if (data.fogColor != null) RenderSettings.fogColor = data.fogColor.ToColor();
			RenderSettings.fogMode = data.fogMode;
			RenderSettings.fogDensity = data.fogDensity;
			RenderSettings.fogStartDistance = data.linearFogStart;
			RenderSettings.fogEndDistance = data.linearFogEnd;
			LoadUnityScene(data.scene, "Scene", 0, 0, 0);
		}

		int unitCount = data.gameUnits != null ? data.gameUnits.Length : 0;
		int prefabCount = data.gamePrefabs != null ? data.gamePrefabs.Length : 0;
		int total = Mathf.Max(unitCount + prefabCount, 1);
		SceneObject[] units = new SceneObject[unitCount];
		SceneObject[] prefabs = new SceneObject[prefabCount];
		float frameStart = Time.realtimeSinceStartup;

		for (int i = 0; i < unitCount + prefabCount; i++) {
			SceneObject obj;
			if (i < unitCount) {
				GameUnitEditorSavedata saved = data.gameUnits[i];
				GameUnit gu = saved.instantiate(false, statGroupsToLoad, prefix);
				obj = units[i] = gu != null ? gu.connector : null;
				string innerFile = saved.properties != null ? saved.properties.getString(ScenePrefab.FileProperty, null) : null;
				if (gu != null && !string.IsNullOrEmpty(innerFile)) loadScenePrefab(gu, innerFile);
			} else {
				obj = prefabs[i - unitCount] = data.gamePrefabs[i - unitCount].instantiate(false, prefix);
			}
			if (obj != null && parent != null) {
				obj.transform.position = parent.transform.TransformPoint(obj.transform.position);
				obj.transform.rotation = parent.transform.rotation * obj.transform.rotation;
			}
			if (Time.realtimeSinceStartup - frameStart > timeSlice) {
				if (onProgress != null) onProgress(0.9f * (i + 1) / total);
				yield return null;
				frameStart = Time.realtimeSinceStartup;
			}
		}

		if (data.gameObjectsParents != null) {
			foreach (GameObjectParentEditorSavedata p in data.gameObjectsParents) {
				SceneObject child = (p.objectType == SceneObjectType.GameUnit ? units : prefabs)[p.objectI];
				SceneObject parentObj = (p.parentType == SceneObjectType.GameUnit ? units : prefabs)[p.parentI];
				if (child != null && parentObj != null) ParentTo(child, parentObj.gameObject);
			}
		}
		if (parent != null) {
			foreach (SceneObject obj in units) if (obj != null && !gameObjectsParents.ContainsKey(obj)) ParentTo(obj, parent);
			foreach (SceneObject obj in prefabs) if (obj != null && !gameObjectsParents.ContainsKey(obj)) ParentTo(obj, parent);
			sceneLoaded(units, prefabs);
			yield break;
		}

		//the objects just spawned start next frame and may register their own loading processes
		yield return null;
		sceneLoaded(units, prefabs);
		while (loadingProcesses.Exists(p => p.status < 1f)) {
			float status = 0f;
			foreach (LoadingProcess p in loadingProcesses) status += Mathf.Clamp01(p.status);
			if (onProgress != null) onProgress(0.9f + 0.1f * status / loadingProcesses.Count);
			yield return null;
		}
		loadingProcesses.Clear();

		foreach (ISceneManagerListener l in listeners) l.sceneComplete();
		if (onProgress != null) onProgress(1f);
		if (onComplete != null) onComplete();
	}
	#endregion
}
