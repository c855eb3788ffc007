/*
 * Caches textures and prefab templates by resource path, and keeps a free set and a used set of
 * instantiated objects for each name, so spawns reuse inactive instances. init must run first
 * because it creates the dictionaries. createGameObjectPool, or the first
 * loadAndInstantiateGameObject for a name, fills that name's free set. Spawning moves an object to
 * the used set and activates it, and freeGameObject moves it back and deactivates it. A console
 * command prints per-pool counts or saves them to a file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ResourceManager {

	/// <summary>
	/// A failed load is cached too, as null, so that name is not loaded again.
	/// </summary>
	public static Dictionary<string, Texture2D> pooledTextures;

	public static Dictionary<string, GameObject> gameObjectsBlueprints; //object templates

	public static Dictionary<string, HashSet<PooledObjectController>> usedGameObjectPool;
	public static Dictionary<string, HashSet<PooledObjectController>> freeGameObjectPool;

	/// <summary>
	/// Holds how many objects to add when a pool runs empty; a name being present here is what
	/// marks its pool as created.
	/// </summary>
	public static Dictionary<string, int> poolIncrements; //on ObjectPooler creation, set the amount of objects to create every new resize

	protected static ResourceManager _self;

    /// <summary>
    /// Creates the instance lazily, but every member shown is static, so the instance carries no
    /// state of its own.
    /// </summary>
    public static ResourceManager Self
    {
        get
        {
            if (_self == null)
                _self = new ResourceManager();

            return _self;
        }
    }


	//call this only on level initialization
	//must initialize statics, since static init sequence is messed UP!
	public static void init() {
		// Each dictionary is created only if missing, so a repeated init keeps existing caches and
		// pools; registerConsoleCommands runs on every call.
		if (pooledTextures == null)
			pooledTextures = new Dictionary<string, Texture2D>();
		
		if (gameObjectsBlueprints == null)
			gameObjectsBlueprints = new Dictionary<string, GameObject>();

		if (usedGameObjectPool == null)
			usedGameObjectPool = new Dictionary<string, HashSet<PooledObjectController>>();

		if (freeGameObjectPool == null)
			freeGameObjectPool = new Dictionary<string, HashSet<PooledObjectController>>();

		if (poolIncrements == null)
			poolIncrements = new Dictionary<string, int>();
		
		registerConsoleCommands();
	}

	//TEXTURES
	public static Texture2D loadTexture(string name)
	{
		if (!pooledTextures.ContainsKey(name)) {
			Texture2D texture = Resources.Load(name, typeof(Texture2D)) as Texture2D;
			pooledTextures[name] = texture;
		}
	
		return pooledTextures[name];
	}

	//OBJECT POOLER

	public static void createGameObjectPool(string name, int startingPool, int poolIncrement) {
        // Replaces any earlier increment for the name, and adds startingPool objects to whatever
        // the free set already holds.
        if (poolIncrements == null)
            poolIncrements = new Dictionary<string, int>();
        poolIncrements[name] = poolIncrement;
		populateFreeGameObjectPool(name, startingPool);
	}

	public static void destroyAllPooledObjects() 
    {
        //iterate all pools
        foreach (KeyValuePair<string, HashSet<PooledObjectController>> pair in freeGameObjectPool)
        {
            foreach(PooledObjectController obj in pair.Value)
            {
                if (obj != null)
                    GameObject.Destroy(obj.obj);
            }
        }

		// Only objects in the free sets are destroyed, and usedGameObjectPool is not touched.
		// Clearing the increments makes the next spawn of any name create a default pool again.
		freeGameObjectPool = new Dictionary<string, HashSet<PooledObjectController>>();
        poolIncrements = new Dictionary<string, int>();
	}

    //called by level manager to populate pools
	public static List<GameObject> populateFreeGameObjectPool(string name, int numObjects) 
    {
        // Objects that fail to instantiate are skipped, so the pool and the returned list can hold
        // fewer than numObjects.
        if (!freeGameObjectPool.ContainsKey(name))
            freeGameObjectPool[name] = new HashSet<PooledObjectController>();

        List<GameObject> newCreatedObjects = new List<GameObject>();

        for (int i = 0; i < numObjects; i++)
        {
            PooledObjectController obj = createNewPoolableGameObject(name);
            if (obj != null)
            {
                addToFreeGameObjectPool(obj);
                newCreatedObjects.Add(obj.obj);
            }
        }

        return newCreatedObjects;
    }


    //NB questa non usa il pooler
    public static GameObject loadGameObject(string name) 
    {
        if (!gameObjectsBlueprints.ContainsKey(name))
        {  
            GameObject obj = Resources.Load(name, typeof(GameObject)) as GameObject;
            gameObjectsBlueprints[name] = obj;
        }

        return gameObjectsBlueprints[name];
    }

    public static GameObject preloadGameObject(string name, GameObject loadedObject)
    {
        // An existing entry wins: a later preload under the same name returns the first object and
        // ignores the new one.
        if (!gameObjectsBlueprints.ContainsKey(name))
        {
            gameObjectsBlueprints[name] = loadedObject;
        }
        return gameObjectsBlueprints[name];
    }

    //carica un oggetto, lo instanzia e lo fa sparire dopo duration secondi
    public static GameObject loadAndDestroyNonPooled(string name, Vector3 pos, Quaternion rot, float duration)
    {
        // Instantiates straight from the cached template, bypassing the pools, and schedules the
        // instance to be destroyed after duration seconds.
        GameObject obj = (Object.Instantiate(loadGameObject(name), pos, rot)) as GameObject;
        Object.Destroy(obj, duration);
        return obj;
    }

    public static GameObject loadAndInstantiateGameObject(string name)
    {
        return loadAndInstantiateGameObject(name, Vector3.zero, Quaternion.identity);
    }

    public static GameObject loadAndInstantiateGameObject(string name, Vector3 pos, Quaternion rot )
    {
        PooledObjectController obj = null;
        //load the object from pool or create new one if no pool is available

        //create default pooller if it does not exists
        if (!poolIncrements.ContainsKey(name))
        {
            populateFreeGameObjectPool(name, Mathf.Max(GameOptions.Self.defaultPoolerSize, 1));
            poolIncrements[name] = Mathf.Max(GameOptions.Self.defaultPoolerIncrement, 1);
        }

        //loop until an object is available
        while (freeGameObjectPool[name].Count > 0)
        {
            // Takes an arbitrary element, since a HashSet has no order. Entries whose GameObject
            // has been destroyed are removed and the loop tries the next one.
            HashSet<PooledObjectController>.Enumerator controllers = freeGameObjectPool[name].GetEnumerator();
            controllers.MoveNext();
            obj = controllers.Current;
            freeGameObjectPool[name].Remove(controllers.Current);
            if (obj.obj == null)
            {
                Debug.LogError("null object in pooler: " + name);
                obj = null;
            }
            else
                break;
        }

        //no objects in this pool, create new object/pool and add to used poool
        //could be slow, better calling createGameObjectPool() on loading time with proper pool size!
        if (obj == null)
        {
            // The pool is grown by its increment and one new object is taken; with an increment of
            // 5, one object is returned and four stay free.
            populateFreeGameObjectPool(name, poolIncrements[name]);
            HashSet<PooledObjectController>.Enumerator controllers = freeGameObjectPool[name].GetEnumerator();
            controllers.MoveNext();
            obj = controllers.Current;
            freeGameObjectPool[name].Remove(obj);
        }

        //position new object and add to used pool
        obj.obj.transform.position = pos;
        obj.obj.transform.rotation = rot;
        // Position and rotation are already set when the object is activated and onActivate runs.
        addToUsedGameObjectPool(obj);
        return obj.obj;
    }

    //move object from used pool to releaased pool, optionally adding it to free object pool
    public static bool freeGameObject(GameObject pooledObject, bool addToFreeObjectPool=true) {
        // Only objects carrying a PooledObjectControllerBehaviour with a controller can be freed;
        // anything else returns false.
        PooledObjectControllerBehaviour controller = pooledObject.GetComponent<PooledObjectControllerBehaviour>();
        PooledObjectController obj = null;

        if (controller != null)
            obj = controller.controller;

        if (obj == null)
        {
            EvilLogger.log("ResourceManager, freeGameObject: unable to find PooledObjectController for object: " + pooledObject.name, LogMode.error);
            return false;
        }

        if (!usedGameObjectPool.ContainsKey(obj.poolID))
        {
            EvilLogger.log("ResourceManager, freeGameObject key " + obj.poolID + " not present in pooler!", LogMode.warning);
            return false;
        }

        // Freeing the same object twice fails here, because it is no longer in the used set.
        if (!usedGameObjectPool[obj.poolID].Remove(obj))
        {
            Debug.LogError("ResourceManager, freeGameObject Object " + obj.poolID + " not present in pooler!");
            return false;
        }

        //add object to released object pool
        if (addToFreeObjectPool)
            addToFreeGameObjectPool(obj);

        // With addToFreeObjectPool false, the object leaves the used set, joins no set and stays
        // active.
        return true;
    }

    //deactivate object and add to released pool
    public static void addToFreeGameObjectPool(PooledObjectController objectToAdd)
    {
        if (!freeGameObjectPool.ContainsKey(objectToAdd.poolID))
            freeGameObjectPool[objectToAdd.poolID] = new HashSet<PooledObjectController>();
         
        // An object already in the set is not added twice, but onDeactivate and deactivation still
        // run.
        freeGameObjectPool[objectToAdd.poolID].Add(objectToAdd);
        objectToAdd.behaviour.onDeactivate();
        objectToAdd.obj.gameObject.SetActive(false);  //must be done after onDeactivate to allow behaviours to unpair their objects!
    }

    //activate object and add to used pool
    public static void addToUsedGameObjectPool(PooledObjectController objectToAdd)
    {
        if (!usedGameObjectPool.ContainsKey(objectToAdd.poolID))
            usedGameObjectPool[objectToAdd.poolID] = new HashSet<PooledObjectController>();

        usedGameObjectPool[objectToAdd.poolID].Add(objectToAdd);
        // The reverse of the free path: the object is activated first, then onActivate runs.
        objectToAdd.obj.SetActive(true);
        objectToAdd.behaviour.onActivate();
    }

    //used by object pool creator
    public static PooledObjectController createNewPoolableGameObject(string name)
    {
        GameObject instance;

        try
        {
            // Any exception while instantiating the template is caught and logged, and the method
            // returns null.
            instance = MonoBehaviour.Instantiate(loadGameObject(name)) as GameObject;
            // Naming the instance after the pool key replaces Unity's default "(Clone)" suffix.
            instance.name = name;

        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            Debug.LogError("createNewPoolableGameObject: object not found '" + name + "'");
            return null;
        }

        PooledObjectController obj = new PooledObjectController(instance);
        // poolID is the key that links the object back to its free and used sets.
        obj.poolID = name;

        //send message to newly spawned object
        obj.obj.SendMessage("onObjectActivated", obj.behaviour, SendMessageOptions.DontRequireReceiver);

        // onObjectActivated is sent once per instance, at creation; reuse goes through
        // behaviour.onActivate instead.
        return obj;
    }

    public static void registerConsoleCommands()
    {
        Console.registerCommand("poolermanager", new Console.CommandDelegate(poolerCommandDelegate), "displays object pooler info: poolermanager <list,savelist>");
    }

    public static void poolerCommandDelegate(string cmd, string par, string[] parArray)
    {
        Console.title("PoolerManager");
        // Rows come only from usedGameObjectPool keys, so a pool with nothing spawned yet is not
        // listed. Each row shows used, free and their sum.
        if (par == "list" ) {
            
            Console.log(string.Format("{0,-70}{1,8}{2,8}{3,8}", "Object", "Used", "Free", "Size"));
            foreach (KeyValuePair<string, HashSet<PooledObjectController>> pair in usedGameObjectPool)
            {
                Console.log(string.Format("{0,-70}{1,8}{2,8}{3,8}", pair.Key, pair.Value.Count, freeGameObjectPool[pair.Key].Count, pair.Value.Count+ freeGameObjectPool[pair.Key].Count));
            }
            
        }


        if (par == "savelist") {
            string ss = string.Format("{0,-70}{1,8}{2,8}{3,8}", "Object", "Used", "Free", "Size") + "\n";
            foreach (KeyValuePair<string, HashSet<PooledObjectController>> pair in usedGameObjectPool)
            {
                ss += string.Format("{0,-70}{1,8}{2,8}{3,8}", pair.Key, pair.Value.Count, freeGameObjectPool[pair.Key].Count, pair.Value.Count + freeGameObjectPool[pair.Key].Count) + "\n";
            }

            // Writes the same table as list to poolerstats.txt, relative to the working directory.
            File.WriteAllText("poolerstats.txt", ss);
        }
    }
}
