/*
 * Spawns weighted-random objects inside the box given by this object's position and scale. On the
 * first Update it reads the timeout and the minimum and maximum counts from the game unit's
 * SpawnRules. It then registers a fixed name list with weights from the Objects table, skipping
 * locked items, and lays the weights end to end as ranges. It fills up to the minimum at once,
 * then adds one object per timeout while below the maximum. objectCreated and objectDestroyed keep
 * objectCount current.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnableObject {
	public float 	weight;
	public string 	name;

	//runtime
	public float 	randMin;
	public float 	randMax;

	public SpawnableObject( float w, string _name ) {
		weight = w;
		name = _name;
	}
}

public class ObjectSpawnManager : MonoBehaviour {

	List<SpawnableObject> 	objects;

	public int				minObjectsInScene;
	public int				maxObjectsInScene;
	public float 			spawnTimeout;
	public int				objectCount;

	float 					spawnGap;

	float	 				randMaxTotal;
	Vector3 				spawnAreaSize;
	Vector3 				spawnAreaCenter;
	bool					spawnInitialized;

	GameUnit 				myGameUnit;

	bool 					_init = false;

	void init() {
		_init = true;
		// Outside play mode this returns with _init already set, so spawnInitialized stays false
		// and Update never spawns, even if play mode starts later.
		if ( EditorGui.Self != null && !EditorGui.Self.playMode() )
			return;
		objects = new List<SpawnableObject>();
		
		myGameUnit = GetComponent<GameUnitConnector>().gameUnit;
		spawnTimeout = myGameUnit["SpawnRules"]["SpawnTimeout"].asFloat;
		minObjectsInScene = Mathf.FloorToInt(myGameUnit["SpawnRules"]["MinObjects"].asFloat);
		maxObjectsInScene = Mathf.FloorToInt(myGameUnit["SpawnRules"]["MaxObjects"].asFloat);
		addObject( "Aria" );
		addObject( "Banana" );
		addObject( "CactusDaLancio" );
		addObject( "GaimBoi" );
		addObject( "Gamba" );
		addObject( "Gatto" );
		addObject( "Giappone" );
		addObject( "Ovetto" );
		addObject( "Panino" );
		addObject( "Sasso" );
		addObject( "Sette" );
		addObject( "SuperChein" );
		addObject( "Gelatina" );
		addObject( "TortaLava" );
		addObject( "Macigno" );
		addObject( "LapilloFiamme" );
		addObject( "LapilloSpento" );

		spawnGap = spawnTimeout;

		findSpawnAreas();
		calcSumArray();
	}

	public void addObject( string name ) {
		UnlockableItemsManager.Item unlockedItem = UnlockableItemsManager.Self.get( name );
		if ( unlockedItem != null && unlockedItem.type == UnlockableItemsManager.Item.Type.item && !unlockedItem.isUnlocked() )
			return;
				
		// Weights are floored to whole numbers; a weight of 0 gives an empty range that
		// randomizeObject skips.
		float weight = Mathf.FloorToInt( myGameUnit["Objects"][ name ].asFloat );
		objects.Add( new SpawnableObject( weight, name ) );
	}

	/// <summary>
	/// For example, weights 3, 0 and 5 give the ranges [0,3], [3,3] and [3,8] and a randMaxTotal of
	/// 8. This must run after the last addObject, because randomizeObject reads these bounds.
	/// </summary>
	public void calcSumArray() {
		float min = 0;
		float max = 0;
		foreach( SpawnableObject obj in objects ) {
			max = min + obj.weight;

			obj.randMin = min;
			obj.randMax = max;

			min = max;
		}
		randMaxTotal = max;
	}

	public void resetMe() {
		objectCount = 0;
	}

	public void getRandomPosition() {
		
	}

	public void findSpawnAreas() {
		spawnAreaSize = new Vector3( transform.localScale.x, transform.localScale.y, transform.localScale.z );
		spawnAreaCenter = new Vector3( transform.position.x, transform.position.y, transform.position.z );

		spawnInitialized = true;
	}

	// Update is called once per frame
	void Update() {
		if ( !_init )
			init();
		if ( !spawnInitialized )
			return;

		if ( objectCount < minObjectsInScene ) {
			spawnObjects( minObjectsInScene - objectCount );
		} else {
			// The countdown runs only at or above the minimum. When it expires it resets, even if
			// the maximum blocked the spawn.
			spawnGap -= EvilTimer.timers[0].deltaTime;
			if ( spawnGap < 0 ) {
				if ( objectCount < maxObjectsInScene )
					spawnObjects( 1 );
				spawnGap = spawnTimeout;
			}
		}
	}

	public void spawnObjects( int numObjects ) {
		if ( numObjects > 0 )
			EvilAudioManager.Self.PlaySFX3D( "3DSOUND", "spawnItem", transform, EvilAudioManager.LoopType.NoLoop );

		float rxPosMin = ( spawnAreaCenter.x - spawnAreaSize.x / 2.0f );
		float rxPosMax = ( spawnAreaCenter.x + spawnAreaSize.x / 2.0f );
		float rzPosMin = ( spawnAreaCenter.z - spawnAreaSize.z / 2.0f );
		float rzPosMax = ( spawnAreaCenter.z + spawnAreaSize.z / 2.0f );

		for ( int i = 0; i < numObjects; i++ ) {
			SpawnableObject objPrefab = randomizeObject();
			// Only x and z are randomized; the height stays at this object's own y.
			Vector3 pos = new Vector3( Random.Range( rxPosMin, rxPosMax ), transform.position.y, Random.Range( rzPosMin, rzPosMax ) );
			GameUnit gameUnit = SceneManager.Self.AddGameUnit( objPrefab.name, pos, Quaternion.identity, null, true );
			if ( gameUnit != null )
				gameUnit.connector.gameObject.GetComponent<ObjectController>().initMe( this );
		}
	}

	public SpawnableObject randomizeObject() {
		float randVal = Random.Range( 0.0f, randMaxTotal );

		foreach( SpawnableObject obj in objects ) {
			if ( obj.randMin == obj.randMax )
				continue;
			
			// Because both bounds are inclusive, a shared boundary goes to the earlier entry; with
			// the ranges above, 3.0 picks the first object.
			if ( randVal >= obj.randMin && randVal <= obj.randMax )
				return obj;
		}

		// This is reached when no range matches, for example when every weight is 0.
		return objects[0];
	}

	public void objectCreated() {
		objectCount++;
	}

	public void objectDestroyed() {
		objectCount--;
	}
}
