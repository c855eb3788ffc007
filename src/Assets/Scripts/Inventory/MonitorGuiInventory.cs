/*
 * Hosts an inventory window. create instantiates the prefab and stores the unit, container and
 * prefab names. Start, which Unity runs after create returns, builds the window from them.
 */
using UnityEngine;

public class MonitorGuiInventory : MonoBehaviour {

	public string inventoryContainer = "FastInventory";
	public string inventoryPrefab = "DefaultInventory";
	private GameUnit gameUnit;

	// Use this for initialization
	void Start () {
		InventoryGuiFactory ifa = new InventoryGuiFactory(gameUnit);
		ifa.createInventoryGui(gameObject, inventoryContainer, 0,0, inventoryPrefab);

	}

	public static GameObject create (GameObject parent, GameUnit gameUnit, string inventoryContainer, string inventoryPrefab) {
		GameObject go = NGUITools.AddChild(parent, (GameObject)Resources.Load("MonitorGuis/MonitorGuiInventory"));
		MonitorGuiInventory mgui = go.GetComponent<MonitorGuiInventory>();
		mgui.gameUnit = gameUnit;
		mgui.inventoryContainer = inventoryContainer;
		mgui.inventoryPrefab = inventoryPrefab;
		return go;
	}

	void OnDestroy() {
		// Empties the container's list of GUI slots that the factory filled.
		gameUnit.rpgUnit.inventory[inventoryContainer].clearGUIslotToList();
	}
}
