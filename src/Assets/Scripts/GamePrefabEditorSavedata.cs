/*
 * Captures a placed prefab's transform, optional game unit data and component properties into a
 * binary-serializable record, and rebuilds the prefab in the scene from that record. The
 * constructor reads position, Euler rotation, the unit's name, its stat groups as an XML string
 * and its AI file name, then lets OnSaveScene receivers fill properties. toBytesArray and ReadFrom
 * move the record through BinaryFormatter. instantiate resolves the saved id through renaming and
 * resource lookup, adds the prefab, rebuilds any unit from the saved stats, and then sends
 * OnLoadScene with the same properties.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using UnityEngine;

[Serializable]
public class GamePrefabEditorSavedata {

	public string id;
	public float x,y,z;
	public float rx,ry,rz;
	public float sx,sy,sz;
	/// <summary>
	/// Empty when the prefab has no game unit; instantiate checks this to decide whether to rebuild
	/// a unit.
	/// </summary>
	public string gameUnitId;
	//GameUnit
	public string statGroups; //RPGStatistics
	public string aiName;

	public SavedataProperties properties = new SavedataProperties();


	public GamePrefabEditorSavedata(GamePrefab obj){
		id = obj.name;
		x = obj.transform.position.x;
		y = obj.transform.position.y;
		z = obj.transform.position.z;

		// Rotation is kept as Euler angles in degrees and turned back into a quaternion with
		// Quaternion.Euler when instantiating.
		rx = obj.transform.rotation.eulerAngles.x;
		ry = obj.transform.rotation.eulerAngles.y;
		rz = obj.transform.rotation.eulerAngles.z;

		gameUnitId = string.Empty;

		GameUnit u = obj.gameUnit;
		if( u != null ){
			gameUnitId = u.rpgUnitName;

			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			XmlWriter writer = XmlWriter.Create(sw);

			//only difference with game units savedata
			u.rpgUnit.objectStats.statGroups.WriteXml(writer);

			statGroups = sb.ToString();

			aiName = u.connector.aiFileName;
		}

		// Hands the properties object to OnSaveScene receivers on the prefab, so whatever they
		// store in it is serialized with this record.
		SceneManager.Self.broadcastMessage(obj.gameObject,"OnSaveScene",properties);

	}
	
	
	public static GamePrefabEditorSavedata ReadFrom(Byte[] data){
		MemoryStream ms = new MemoryStream(data);
		BinaryFormatter bf = new BinaryFormatter();
		bf.Binder = new VersionDeserializationBinder(); 
		return (GamePrefabEditorSavedata)bf.Deserialize(ms);
	}
	
	public Byte[] toBytesArray(){
		MemoryStream ms = new MemoryStream();
		BinaryFormatter bf = new BinaryFormatter();
		bf.Binder = new VersionDeserializationBinder(); 
		bf.Serialize(ms, this);
		return ms.ToArray();
	}

	static public GameObject searchResource(string name){
		//searching in StaticObjecs
		GameObject go = (GameObject)Resources.Load("StaticObjects/"+name);
		if( go != null ) return go;
		//searching directly in resources
		go = (GameObject)Resources.Load(name);
		if( go != null ){ return go; }
		//search in is gamePrefabsDirectories
		
		if( GameOptions.Self.gamePrefabsDirectories == null ) return null;
		
		foreach( string s in GameOptions.Self.gamePrefabsDirectories ){
			go = (GameObject)Resources.Load("StaticObjects/"+s+"/"+name);
			if( go != null ){ return go; }
		}
		
		
		return null;
	}

	string lookForPrefabRenaming(string id){
		// Linear scan of the old/new name pairs; the first pair whose old name equals id wins,
		// otherwise id is returned unchanged.
		for (int i=0; i < GameOptions.Self.prefabRenamingCouples.Length; i++) {
			if( GameOptions.Self.prefabRenamingCouples[i].oldName == id )
				return GameOptions.Self.prefabRenamingCouples[i].newName;
		}
		return id;
	}

	public GamePrefab instantiate( bool enforceUniqueId = true, string prefix = null ){


		GameObject prefab = searchResource( lookForPrefabRenaming(id) );
		if (prefab == null) {
			Debug.LogError("Resource not found: " + id);
			// A missing resource is logged and the NOT_FOUND resource is used instead, so loading
			// continues.
			prefab = (GameObject)Resources.Load("NOT_FOUND");
		}

		//dont instantiate the conteiner prefab, it needs to wake up gameUnitChilds

		GamePrefab go = SceneManager.Self.AddGamePrefab( prefab, new Vector3(x,y,z), Quaternion.Euler(rx,ry,rz), false);

		if( gameUnitId != null && gameUnitId != string.Empty ){

			//remove GameUnitAutoinit 
			GameUnitAutoInit a = go.GetComponent<GameUnitAutoInit>();
			if (a != null) {
				Component.DestroyImmediate(a);
			}


			GameUnit u = GameUnitFactory._instantiateGameUnit( go.gameObject, gameUnitId, Vector3.zero, Quaternion.identity );
			
			// Stats are first computed from the unit definition; then the saved stat groups are
			// read into a temporary container, applied, and computed again.
			u.rpgUnit.calculateStats();
			
			if(statGroups != null){


				StringReader sr = new StringReader(statGroups);
				XmlReader reader = XmlReader.Create(sr);
				
				StatsContainer tempSC = new StatsContainer();
				tempSC.statGroups.ReadXml(reader);
				
				u.rpgUnit.applyStats( tempSC, false);
				u.rpgUnit.calculateStats();
			}
			

			// With enforceUniqueId, the saved ID is replaced by a free one from SceneManager.
			// Otherwise a prefix is joined with a dot, so prefix Copy and ID Orc1 give Copy.Orc1.
			if( enforceUniqueId )
				u.rpgUnit.objectStats["Generics"]["ID"].asString = SceneManager.Self.getFreeRpgunitId( gameUnitId );
			//mantain unitId and put in front of it the prefix parameter.
			else if( prefix != null ){
				u.rpgUnit.objectStats["Generics"]["ID"].asString = prefix + "." + u.rpgUnit.objectStats["Generics"]["ID"].asString;
			}


			//this overrides the logic only if the unit had a non-standard behaviour
			if( aiName != null && u.overrideDefaultAi )
				u.setLogic(aiName, true);


			go.GetComponent<GamePrefab>().gameUnit = u;

		}

		// BinaryFormatter does not run field initializers when deserializing, so a loaded record
		// can arrive with properties null; this replaces it before OnLoadScene receivers get it.
		if( properties == null )
			properties = new SavedataProperties();

		//puts the rigibody  to sleep
		if( go.GetComponent<Rigidbody>() != null )
			go.GetComponent<Rigidbody>().Sleep();

		//put to sleep chid rigibody objects
		foreach (Rigidbody r in go.GetComponentsInChildren<Rigidbody>()) {
			r.Sleep();
		}

		SceneManager.Self.broadcastMessage(go.gameObject, "OnLoadScene", properties);

		return go;
	}



}
