/*
 * Captures one game unit's editor state into a serializable record and rebuilds a unit from it.
 * The record holds the active flag, type id, position, rotation, stat groups as XML, AI file name,
 * inventory, perk types tagged "Savegame" and properties supplied by components. The constructor
 * snapshots a live GameUnit, and toBytesArray and ReadFrom round-trip the record through
 * BinaryFormatter with a VersionDeserializationBinder. instantiate spawns a new unit through
 * SceneManager and reapplies the saved state. Components join in through the OnSaveScene and
 * OnLoadScene messages, which write to and read from the shared properties bag.
 */
using UnityEngine;
using System;
using System.IO;

using System.Xml;
using System.Text;

using System.Runtime.Serialization.Formatters.Binary;



[System.Serializable]
public class GameUnitEditorSavedata  {
	
	public bool disabled;
	
	public string id;
	public float x;
	public float y;
	public float z;
	
	public float rx;
	public float ry;
	public float rz;
	
	public float sx;
	public float sy;
	public float sz;
	
	public string statGroups;

	public string aiName;
	
	public InventorySavedata inventory;

	public string[] perks;

	/// <summary>
	/// Created here so components that receive OnSaveScene during the constructor always get a
	/// non-null bag to write into.
	/// </summary>
	public SavedataProperties properties = new SavedataProperties();
	
	/// <summary>
	/// saveGameUnitsInInventory makes InventorySavedata embed full records for items in slots.
	/// Those nested records are built with false, so embedding stops one level down.
	/// </summary>
	public GameUnitEditorSavedata(GameUnit obj, bool saveGameUnitsInInventory = false) {
		this.disabled = !obj.gameObject.activeSelf;
		this.id = obj.gameUnitID;
		this.x = obj.gameObject.transform.position.x;
		this.y = obj.gameObject.transform.position.y;
		this.z = obj.gameObject.transform.position.z;
		
		this.rx = obj.gameObject.transform.rotation.eulerAngles.x;
		this.ry = obj.gameObject.transform.rotation.eulerAngles.y;
		this.rz = obj.gameObject.transform.rotation.eulerAngles.z;
		
		// The stat groups are written as an XML string into builder, so the record holds only
		// plain data; instantiate parses this string back with XmlReader.
		StringBuilder builder = new StringBuilder();
		System.IO.StringWriter writer = new System.IO.StringWriter(builder);
		
		XmlWriter xmlWriter = XmlWriter.Create(writer);
		obj.rpgUnit.objectStats.statGroups.WriteXml(xmlWriter);
		this.statGroups = builder.ToString();
		
		this.aiName = obj.connector.aiFileName;
		
		this.inventory = new InventorySavedata(obj.rpgUnit.inventory, saveGameUnitsInInventory);

		Perk[] perks = obj.getAllPerksWithTag("Savegame");
		this.perks = new string[perks.Length];
		for(int i=0; i<perks.Length; i++) {
			this.perks[i] = perks[i].perkType;
		}
		
		// Components on the unit add their own keys to properties through OnSaveScene.
		SceneManager.Self.broadcastMessage(obj.gameObject, "OnSaveScene", this.properties);
	}

	public static GameUnitEditorSavedata ReadFrom(byte[] data) {
		MemoryStream stream = new MemoryStream(data);

		BinaryFormatter binaryformatter = new BinaryFormatter();
		binaryformatter.Binder = new VersionDeserializationBinder();
		
		
		GameUnitEditorSavedata obj = (GameUnitEditorSavedata) binaryformatter.Deserialize(stream);

		return obj;
	}

	public byte[] toBytesArray() {
		MemoryStream stream = new MemoryStream();
		BinaryFormatter binaryformatter = new BinaryFormatter();
		binaryformatter.Binder = new VersionDeserializationBinder();
		
		
		binaryformatter.Serialize(stream, this);
		
		return stream.ToArray();
	}
	
	/// <summary>
	/// Returns null when SceneManager cannot add a unit for id. A non-null prefix turns off
	/// unique-id enforcement and prefixes the rpg ID instead; for example, prefix "A" and ID "door"
	/// give "A.door".
	/// </summary>
	public GameUnit instantiate(bool enforceUniqueId = true, string[] statGroupsToLoad = null, string prefix = null) {
		if(prefix != null) {
			enforceUniqueId = false;
		}

		GameUnit newUnit = SceneManager.Self.AddGameUnit(this.id, new Vector3(this.x, this.y, this.z), Quaternion.Euler(this.rx, this.ry, this.rz), null, enforceUniqueId);
		
		if(newUnit == null) {
			return null;
		}

		StringReader reader = new StringReader(this.statGroups);
		XmlReader xmlReader = XmlReader.Create(reader);
		
		//initialize internal stats
		newUnit.rpgUnit.calculateStats();
		StatsContainer sc = new StatsContainer();
		sc.statGroups.ReadXml(xmlReader);

		// With no filter the whole saved container is applied; otherwise only the named groups
		// are, each looked up with sc[name].
		if(statGroupsToLoad == null) {
			newUnit.rpgUnit.applyStats(sc, false);
		} else {
			foreach(string statGroupName in statGroupsToLoad) {
				newUnit.rpgUnit.applyStats(sc[statGroupName], false);
			}
		}


		//make sure the id is not changed
		newUnit.rpgUnit.objectStats["Generics"]["ID"].asString = sc["Generics"]["ID"].asString;

		newUnit.rpgUnit.calculateStats();


		// With unique ids, the rpg ID is replaced by a free one derived from the type id. With a
		// prefix, it is namespaced instead. Otherwise the saved ID is kept.
		if(enforceUniqueId) {
			newUnit.rpgUnit.objectStats["Generics"]["ID"].asString = SceneManager.Self.getFreeRpgunitId(this.id);
		} else if(prefix != null) {
			newUnit.rpgUnit.objectStats["Generics"]["ID"].asString = prefix + "." + newUnit.rpgUnit.objectStats["Generics"]["ID"].asString;
		}
		

		// A saved AI is applied only when the unit is set to override its default AI.
		if(this.aiName != null && this.aiName != string.Empty) {
			if(newUnit.overrideDefaultAi) {
				newUnit.setLogic(this.aiName, true);
			}
		}

		// Rigidbodies on the unit and its children are put to sleep, so the placed unit starts at
		// rest.
		if(newUnit.gameObject.GetComponent<Rigidbody>() != null) {
			newUnit.gameObject.GetComponent<Rigidbody>().Sleep();
		}

		Rigidbody[] childRigids = newUnit.gameObject.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rigid in childRigids) {
			rigid.Sleep();
		}
		


		if(this.perks != null) {
			foreach(string perkType in this.perks) {
				newUnit.addPerk(perkType);
			}
		}

		// Sent while the unit is still in the state AddGameUnit left it; disabled records are
		// deactivated only afterwards.
		SceneManager.Self.broadcastMessage(newUnit.gameObject, "OnLoadScene", this.properties);

		if(this.disabled) {
			newUnit.gameObject.SetActive(false);
		}

		newUnit.loadedFromSavedata = true;

		return newUnit;
	}
	
	
}
