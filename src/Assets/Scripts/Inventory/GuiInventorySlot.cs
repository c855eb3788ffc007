/*
 * Inventory slot view bound to one slot index of one named container on a GameUnit. It registers
 * as a listener of that container and mirrors the stored item as a GuiGameUnit icon through
 * InventoryRefresh. Drops and removals are written back with addToSlot and removeFromSlot.
 * OnDropItem decides whether a drag may land here, including a swap with the current item. Every
 * frame, updateColor sets the background colour and the icon's isBusy flag.
 */
using UnityEngine;
using Rewired;

public class GuiInventorySlot : MonoBehaviour {

	public GameUnit gameUnit {
		get {
			return _gameUnit;
		}

		// Setting a unit registers this slot with the container named by container, so container
		// must be set first, as create and the factory both do.
		set {
			_gameUnit = value;
			if (_gameUnit != null) {
				_gameUnit.rpgUnit.inventory[container].registerListener(this);
			}
		}
	}

	/// <summary>
	/// Dereferences _gameUnit, so reading it with no unit set throws.
	/// </summary>
	public InventorySlotContainer inventorySlotContainer {
		get {
			return _gameUnit.rpgUnit.inventory[container];
		}
	}

	private GameUnit _gameUnit;

	public int slot;
	[HideInInspector]
	public string container = string.Empty;

	private bool grayed = false;
	public int grayedCounter;
	[HideInInspector]
	public UISprite myBgSprite;
	private Color myColor;
	[HideInInspector]
	public int size;

	private Transform item;

	public static GuiInventorySlot create(GameUnit gu, string container, int slot, int _size, GameObject parent) {
		GameObject go = NGUITools.AddChild(parent, (GameObject)Resources.Load("GuiInventorySlot"));
		GuiInventorySlot b = go.GetComponent<GuiInventorySlot>();
		b.container = container;
		b.slot = slot;
		b.size = _size;
		b.gameUnit = gu;

		UIWidget widget = b.GetComponent<UIWidget>();
		widget.width = Mathf.CeilToInt(_size);
		widget.height = Mathf.CeilToInt (_size);
		
		// Builds the icon for whatever the model already holds in this slot.
		b.InventoryRefresh();

		return b;
	}

	/// <summary>
	/// Receives the icon dropped here. It replaces any previous icon, writes the icon's GameUnit
	/// into the model slot and points the icon back at this slot.
	/// </summary>
	public void OnNewItem(Transform item) {

		if (gameUnit == null) {
			return;
		}
		if (this.item != null) {
			Destroy(this.item.gameObject);
		}

		this.item = item;

		GuiGameUnit transformItem = item.GetComponent<GuiGameUnit>();
		GameUnit gu = transformItem.gameUnit;
		gameUnit.rpgUnit.inventory[container].addToSlot(gu, slot);
		item.GetComponent<GuiGameUnit>().setSlot(this);
	}


	/// <summary>
	/// Detaches the icon and empties the model slot; the icon object itself is not destroyed here.
	/// </summary>
	public void OnRemoveItem() {
		if (gameUnit == null) {
			return;
		}
		if (this.item != null) {
			item.GetComponent<GuiGameUnit>().setSlot(null);
		}

		gameUnit.rpgUnit.inventory[container].removeFromSlot(slot);
		this.item = null;
	}
	
	void Awake(){
		myBgSprite = GetComponentInChildren<UISprite>();
		// Keeps the prefab's background colour, which is restored when the slot is empty, its icon
		// is being dragged, or it is ungrayed.
		myColor = myBgSprite.color;
	}


	void Update() {

		updateColor();
	}

	private void updateColor() {
		grayedCounter = 0;
		if (grayedCounter > 0 && ! grayed) {
			grayBox();
		}
		if (grayed && grayedCounter == 0) {
			ungrayBox();
		}

		// A grayed slot marks its icon busy. Otherwise the background shows the item's rarity
		// colour, or the base colour while the icon is being dragged.
		if (item != null) {
			GuiGameUnit gui = item.GetComponent<GuiGameUnit>();

			if (grayed && !gui.isBusy) {
				gui.isBusy = true;
			} 
			if (!grayed && gui.isBusy == true) {
				gui.isBusy = false;
			} 

			if (!grayed && myBgSprite != null) {
				if (gui.floating) {
					myBgSprite.color = myColor;
				} else {
					myBgSprite.color = LootSystem.getRarityColor(gui.gameUnit.connector);
				}
			}
		} else {
			if (!grayed && myBgSprite != null) {
				myBgSprite.color = myColor;
			}
		}
	}

	private void grayBox() {
		grayed = true;
		if (myBgSprite != null) {
			myBgSprite.color = Color.red;
		}
	}

	private void ungrayBox() {
		if (myBgSprite != null) {
			myBgSprite.color = myColor;
		}
		grayed = false;

	}

	/// <summary>
	/// Pairs with the registration done in the gameUnit setter.
	/// </summary>
	public void OnDestroy() {
		if (gameUnit != null) {
			gameUnit.rpgUnit.inventory[container].unregisterListener(this);
		}
	}

	/// <summary>
	/// Rebuilds the icon from the model. Any existing icon is destroyed first, and a new one is
	/// made only when isFull(slot) reports an item.
	/// </summary>
	public void InventoryRefresh() {
		if (item != null) {
			Destroy(item.gameObject);
		}
		item = null;

		// Requires gameUnit to be set.
		if (gameUnit.rpgUnit.inventory[container].isFull(slot)) {
			Transform t = GuiGameUnit.create(gameUnit.rpgUnit.inventory[container].getfromSlot(slot), 
			                                 this.transform.FindChild("Grid").gameObject).transform;
			t.GetComponent<GuiGameUnit>().setSlot(this);
			item = t;

			UIWidget widget =  t.GetComponent<UIWidget>();
			// The icon is made square and as wide as the slot.
			int panelWidth = GetComponent<UIWidget>().width;
			widget.width = panelWidth;
			widget.height = panelWidth;

		}
		// Applies the colour now instead of waiting for the next Update.
		updateColor();
	}

	/// <summary>
	/// Answers through dr.response. A grayed slot, an element without GuiGameUnit, or a type the
	/// container rejects refuses the drop.
	/// </summary>
	public void OnDropItem(DropRequest dr) {
		if (grayed) {
			dr.response = false;
			return;
		}

		GuiGameUnit unit = dr.element.GetComponent<GuiGameUnit>();

		if (unit == null) {
			dr.response = false;
			return;
		}


		dr.response &= gameUnit.rpgUnit.inventory[container].checkType(unit.gameUnit, slot);

		// Past this point the type fits. If the target is occupied, its current item must also fit
		// the dragged icon's origin slot so the two can trade places.
		if (!dr.response) {
			return;
		}

		//if we are full:
		if (gameUnit.rpgUnit.inventory[container].slots[slot] != null) {
			//check if we can go there
			dr.response = unit.guiInventorySlot.gameUnit.rpgUnit.inventory[unit.guiInventorySlot.container]
				.checkType(gameUnit.rpgUnit.inventory[container].slots[slot], unit.guiInventorySlot.slot);

			//if we are exchanging, if we exchange with ourself, refuse
			if (unit.gameUnit == gameUnit.rpgUnit.inventory[container].slots[slot]) {
				// A unit dropped onto the slot that already holds it is refused.
				dr.response = false;
			}

		}


		return;
	}
}
