/*
 * Serializable snapshot of an inventory, with one Container per named slot container. For each
 * slot a Container holds the rpg ID, the game unit type id and, optionally, a full
 * GameUnitEditorSavedata. fill matches saved containers to live ones by name and refills them in
 * one of three ways: instantiating embedded records, reusing scene units by rpg ID, or spawning
 * new units by type id. Container implements ISerializable so that data missing newer fields still
 * loads.
 */
using UnityEngine;
using System.Runtime.Serialization;

[System.Serializable]
public class InventorySavedata {
	public Container[] containers;
	
	public InventorySavedata(Inventory inventory, bool saveGameUnits) {
		// The array follows the dictionary's key order; fill matches by name, so that order does
		// not matter on load.
		this.containers = new Container[inventory.containers.Count];
		int i=0;
		foreach(string key in inventory.containers.Keys) {
			this.containers[i] = new Container(key, inventory.containers[key], saveGameUnits);
			i++;
		}
	}

	public void fill(Inventory inventory, string prefix = null, bool useSceneObjects = true) {
		for(int i=0; i<this.containers.Length; i++) {
			// A saved container with no live counterpart is logged and skipped.
			if(!inventory.containers.ContainsKey(this.containers[i].name)) {
				Debug.LogError("Container not found: " + this.containers[i].name);
				continue;
			}

			this.containers[i].fill(inventory.containers[this.containers[i].name], prefix, useSceneObjects);
		}
	}



	[System.Serializable]
	public class Container : ISerializable {
		public string name;
		public string[] slotsId;
		public string[] slotsGameUnitIds;
		public GameUnitEditorSavedata[] slotsGameUnits;
		
		/// <summary>
		/// The three arrays run in parallel and are sized to the slot count; for empty slots all
		/// three entries stay null.
		/// </summary>
		public Container(string _name, InventorySlotContainer container, bool saveGameUnits) {
			this.name = _name;
			this.slotsId = new string[container.slots.Length];
			this.slotsGameUnitIds = new string[container.slots.Length];
			this.slotsGameUnits = new GameUnitEditorSavedata[container.slots.Length];
			for(int i=0; i<container.slots.Length; i++) {
				if(container.slots[i] != null) {
					this.slotsId[i] = container.slots[i].rpgUnit.objectStats["Generics"]["ID"].asString;
					this.slotsGameUnitIds[i] = container.slots[i].gameUnitID;
					
					if(saveGameUnits) {
						this.slotsGameUnits[i] = new GameUnitEditorSavedata(container.slots[i], false);
					}
				}
			}
		}
		
		/// <summary>
		/// Deserialization constructor for older data. slotsId falls back to a field named "slots",
		/// missing type ids become an all-null array of the same length, and missing embedded
		/// records become null.
		/// </summary>
		public Container(SerializationInfo info, StreamingContext context) {
			this.name = (string)info.GetString("name");
			
			try {
				this.slotsId = (string[])info.GetValue("slotsId", typeof(string[]));
			} catch {
				this.slotsId = (string[])info.GetValue("slots", typeof(string[]));
			}
			
			try {
				this.slotsGameUnitIds = (string[])info.GetValue("slotsGameUnitIds", typeof(string[]));
			} catch {
				this.slotsGameUnitIds = new string[this.slotsId.Length];
			}
			
			try {
				this.slotsGameUnits = (GameUnitEditorSavedata[])info.GetValue("slotsGameUnits", typeof(GameUnitEditorSavedata[]));
			} catch {
				this.slotsGameUnits = null;
			}
		}
		
		/// <summary>
		/// Writes the current field names, which the deserialization constructor tries first.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("name", this.name);
			info.AddValue("slotsId", this.slotsId);
			info.AddValue("slotsGameUnitIds", this.slotsGameUnitIds);
			info.AddValue("slotsGameUnits", this.slotsGameUnits);
		}

		/// <summary>
		/// Fills only empty live slots that have a saved ID; occupied slots are logged and left as
		/// they are. A live container longer than the saved one stops at the saved length. prefix
		/// namespaces the looked-up ID; for example, "A" and "sword" give "A.sword".
		/// </summary>
		public void fill(InventorySlotContainer container, string prefix = null, bool useSceneObjects = true) {
			for(int i=0; i<container.slots.Length; i++) {
				if(i >= this.slotsId.Length) {
					Debug.LogError("InventoryContainers size mismatch");
					break;
				}

				if(container.slots[i] != null) {
					Debug.LogError(container.slots[i].gameUnitID);
					Debug.LogError("Invnetory container NOT EMPTY");
					continue;
				}

				if(string.IsNullOrEmpty(this.slotsId[i])) {
					continue;
				}

				string id = this.slotsId[i];
				if(prefix != null) {
					id = prefix + "." + id;
				}

				GameUnit item = null;

				if(this.slotsGameUnits != null && this.slotsGameUnits[i] != null) {
					item = this.slotsGameUnits[i].instantiate();

					// The connector's object is made active for the message and then returned to
					// its previous active state.
					bool active = item.connector.gameObject.activeSelf;
					item.connector.gameObject.SetActive(true);
					item.connector.SendMessage("onLoadedWholeGameUnit", SendMessageOptions.DontRequireReceiver);
					item.connector.gameObject.SetActive(active);
				} else {
					// Without an embedded record, an existing scene unit with the prefixed rpg ID
					// is reused. If none exists, or useSceneObjects is false, a new unit is
					// spawned at the origin from the saved type id.
					item = SceneManager.Self.getRpgUnit(id);
					if(item == null || !useSceneObjects) {
						item = SceneManager.Self.AddGameUnit(this.slotsGameUnitIds[i], Vector3.zero, Quaternion.identity, null, true);
						if(item == null) {
							Debug.LogError("GameUnit Id not found: " + this.slotsGameUnitIds[i]);
							continue;
						}
					}
				}

				if(item != null) {
					container.addToSlot(item);
				}
			}
		}

	}
}
