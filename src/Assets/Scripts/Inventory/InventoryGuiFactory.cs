/*
 * Builds an inventory window for one container of a GameUnit from a prefab under
 * Resources/Inventories. Slots already in the prefab are bound to the container. When the prefab
 * has a ROOT child, the window is offset around the given point. One GuiInventorySlot per unit of
 * capacity is then laid out in a grid sized by the stored dimensions.
 */
using UnityEngine;

public class InventoryGuiFactory {
	
	protected GameUnit myGameUnit;
	protected EvilGuiComponent parentGui;
	
	protected float inventorySlotSize = 64;
	protected float inventorySlotSpacing = 8;
	
	protected float inventoryHeader = 32;
	protected float inventoryFooter = 32;
	protected float inventoryHorizontalBorder = 32;
	
	
	
	public InventoryGuiFactory(GameUnit unit) {
		myGameUnit = unit;
	}
	
	/// <summary>
	/// Overrides the defaults; call it before createInventoryGui, which reads them.
	/// </summary>
	public void setDimensions(float slotSize, float slotSpacing, float headerSize, float footerSize, float horizontalBorder) {
		inventorySlotSize = slotSize;
		inventorySlotSpacing = slotSpacing;
		inventoryHeader = headerSize;
		inventoryFooter = footerSize;
		inventoryHorizontalBorder = horizontalBorder;
	}
	
		/// <summary>
		/// Allow you to create an inventory window with a desired Container from the GameUnit Given
		/// </summary>
		/// <param name="gui">GuiObject Parent</param>
		/// <param name="containerName">Name of Container</param>
		/// <param name="px">Position X</param>
		/// <param name="py">Position Y</param>
		/// <param name="prefab">Prefab for distribution, be sure to create it and place it in <em>Resources/Inventories</em></param>
	public Transform createInventoryGui(GameObject gui, string containerName, float px, float py, string prefab , int inventoryCols = 4, int inventoryRows = 2) {
		GameObject go = NGUITools.AddChild(gui, (GameObject)Resources.Load("Inventories/" + prefab));

		UIWidget widget = go.GetComponent<UIWidget>();
		
		InventorySlotContainer c = myGameUnit.rpgUnit.inventory.containers[containerName];
		// Returns null when the container lookup yields null.
		if (c == null) return null;
		
		// With the defaults, 2 rows give 64*2+8 = 136 high and 4 columns give 64*4+8*3 = 280 wide.
		float inventoryHeight = (inventorySlotSize) * inventoryRows
			+ inventorySlotSpacing * (inventoryRows - 1);
		
		float inventoryWidth = (inventorySlotSize) * inventoryCols +
			inventorySlotSpacing * (inventoryCols - 1);

		// Prefab slots get container before gameUnit, because the setter registers with whichever
		// container is named at that moment.
		GuiInventorySlot[] slots = widget.transform.GetComponentsInChildren<GuiInventorySlot>();
		foreach (GuiInventorySlot x in slots) {
			x.container = containerName;
			x.gameUnit = myGameUnit;
			x.InventoryRefresh();

			c.addGUIslotToList(x);

		}

		GuiInventoryDropSlot[] dropSlots = widget.transform.GetComponentsInChildren<GuiInventoryDropSlot>();
		foreach (GuiInventoryDropSlot x in dropSlots) {
			x.gameUnit = myGameUnit;

		}

		
		//locate and add the slots to the gui
		Transform grid = go.transform.FindChild("ROOT");
		
		if (grid != null) {
			// Offsets the window half the computed width to the left of px and half the height
			// above py.
			widget.transform.localPosition = new Vector3(px-inventoryWidth/2, py + inventoryHeight/2, 0);
			
			Transform t  = go.transform.FindChild("HANDLER");
			UIWidget handler = t.GetComponent<UIWidget>();
			handler.width = Mathf.CeilToInt(inventoryWidth);
			handler.height = Mathf.CeilToInt(inventoryHeight);

			// Slots fill row by row. With 4 columns, size 64 and spacing 8, slot 5 is column 1,
			// row 1, placed at (72, -72).
			for (int i = 0; i < c.capacity; i++) {
				float posx = (inventorySlotSize +  inventorySlotSpacing) * (i % inventoryCols);
				float posy = (inventorySlotSize +  inventorySlotSpacing) * (i / inventoryCols);
				
				GuiInventorySlot guiSlot = GuiInventorySlot.create(myGameUnit, containerName, i, (int) inventorySlotSize, grid.gameObject);
				guiSlot.transform.localPosition = 
					new Vector3(posx, -posy, 0);
			}
			
		}

		return widget.transform;
		

	}

	public void destroyInventoryGui (EvilGuiComponent inventoryGui) {
		EvilGui.Self.destroyGuiComponent(inventoryGui.guiID, inventoryGui.name);
	}

}
