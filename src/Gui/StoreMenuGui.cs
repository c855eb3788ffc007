/*
 * Builds and runs the store screen. create instantiates the prefab and fills a grid of item
 * buttons for each item type, padding each type to a full page. Update then finishes the layout
 * over several frames before it handles purchases. Selecting a button passes its item to
 * onSelection, which fills the info box and stores selectedItem, and Confirm then calls
 * unlockItem. Focus is shared between the item grid selector and a bottom selector, which hand
 * over to each other when the cursor leaves the grid's bottom edge or the bottom row's top edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreMenuGui : MonoBehaviour
{
	public delegate void                       OnBack();

	/// <summary>
	/// Each type's page has columns × rows = 15 slots; create pads shorter lists to that size, and
	/// refreshScrollview clamps against columns.
	/// </summary>
	static int                                 columns = 5;
	static int                                 rows = 3;

	public UIScrollView                        panel;

	public UISelectButtonWithKeys              selector;
	public UICenterOnChild                     centerOnChild;
	public UISelectButtonWithKeys              itemsSelector;
	public UISelectButtonWithKeys              bottomSelector;
	public UISelectButtonWithKeys              tabsSelector;

	public UILabel                             coinLabel;

	public UIWidget                            infoBox;
	public UILabel                             infoBoxName;
	public UILabel                             infoBoxDescription;
	public UILabel                             infoBoxCost;
	public GameObject                          infoBoxButton;

	UnlockableItemsManager.Item.Type           selectedTab;

	/// <summary>
	/// Only types with at least one non-secret item get an entry here, and buttons are kept in
	/// creation order.
	/// </summary>
	Dictionary<UnlockableItemsManager.Item.Type, List<UnlockableStoreItemButtonGui>> buttons = new Dictionary<UnlockableItemsManager.Item.Type, List<UnlockableStoreItemButtonGui>>();

	OnBack                                      onBack;

	public SimpleGameMenuButtonBehaviour            charactersButton;
	public SimpleGameMenuButtonBehaviour            backButton;

	UnlockableItemsManager.Item                 selectedItem;

	public static StoreMenuGui create(OnBack onBack)
	{

		GameObject container = Instantiate(Resources.Load("GuiPrefabs/StoreMenuGui")) as GameObject;

		StoreMenuGui gui    = container.GetComponent<StoreMenuGui>();
		gui.onBack          = onBack;


		gui.backButton.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick((GameObject sender)=>{
			gui.onBackClick();
		});


		// Secret items get no button of their own; they can appear only as the placeholder slot
		// added in the padding loop.
		foreach (UnlockableItemsManager.Item item in UnlockableItemsManager.Self.items)
		{
			if (item.mode == UnlockableItemsManager.Item.Mode.secret)
			{
				continue;
			}


			UnlockableStoreItemButtonGui itembutton = UnlockableStoreItemButtonGui.create(gui.panel.gameObject, item, gui.onSelection);
			itembutton.GetComponent<UIWidget>().UpdateAnchors();
			itembutton.GetComponent<SimpleGameMenuButtonBehaviour>().masterSelector = gui.itemsSelector;

			if (!gui.buttons.ContainsKey(item.type))
			{
				gui.buttons.Add(item.type, new List<UnlockableStoreItemButtonGui>());
			}

			gui.buttons[item.type].Add(itembutton);
		}

		foreach (UnlockableItemsManager.Item.Type key in gui.buttons.Keys)
		{
			bool firstButton = false;

			// A type with any secrets gets one secret placeholder as its first padding slot, and
			// the rest of the padding is blank filler. For example, 7 items plus secrets give 1
			// placeholder and 7 fillers. A type with 15 or more items gets no padding, so it gets
			// no placeholder either.
			if (UnlockableItemsManager.Self.getSecretsCount(key) > 0)
			{
				firstButton = true;
			}

			while(gui.buttons[key].Count < columns * rows)
			{
				UnlockableStoreItemButtonGui itembutton;
				if (firstButton)
				{
					firstButton = false;

					itembutton = UnlockableStoreItemButtonGui.create(gui.panel.gameObject, null, gui.onSelection, true);
				}
				else
				{
					itembutton = UnlockableStoreItemButtonGui.create(gui.panel.gameObject, null, null);
				}

				itembutton.GetComponent<UIWidget>().UpdateAnchors();

				gui.buttons[key].Add(itembutton);
			}
		}

		// Fills the info box with the manager's first item so the screen opens with content;
		// items[0] is indexed directly, so the list must not be empty here.
		gui.onSelection(UnlockableItemsManager.Self.items[0]);

		return gui;
	}

	void refreshCoinsLabel()
	{
		coinLabel.text = PlayerController.globalDogCoins.ToString() + " [coin]";
	}

	/// <summary>
	/// Runs from the first Update. Leaving the grid's bottom hands focus to the bottom selector and
	/// shows the secrets text; moving up from the bottom row hands focus back to the grid's
	/// top-left slot.
	/// </summary>
	void init()
	{
		itemsSelector.outOfBoundBottom = delegate (UISelectButtonWithKeys selector)
		{
			itemsSelector.disableSelector();

			onSelection(null);

			bottomSelector.enableSelector(0, 0);
		};

		bottomSelector.outOfBoundTop = delegate (UISelectButtonWithKeys selector)
		{
			itemsSelector.enableSelector(0, 0);
			bottomSelector.disableSelector();
		};



		bottomSelector.disableSelector();

		refreshCoinsLabel();
	}

	void onSelection(UnlockableItemsManager.Item item)
	{
		selectedItem                    = item;
		
		// A null item stands for the secrets area: only the name and description change, the cost
		// label and alpha keep their previous values, and the buy button is hidden.
		if (item == null)
		{
			infoBoxName.text            = CatalogManager.Self["STORE_SECRETS"];
			infoBoxDescription.text     = CatalogManager.Self["SECRETS_STORE_DESCRIPTION"];
			infoBoxButton.SetActive(false);
			return;
		}

		infoBox.alpha               = 1;
		infoBoxName.text            = CatalogManager.Self[item.id];
		infoBoxDescription.text     = CatalogManager.Self[item.id.ToUpper() + "_STORE_DESCRIPTION"];
		infoBoxCost.text            = item.cost + "[coin]";

		infoBoxButton.SetActive(!item.isUnlocked());
	}

	/// <summary>
	/// An item that is already unlocked is ignored. Otherwise the cost is charged only when the
	/// coin total covers it: 40 coins buy a 40-coin item but not a 41-coin one, which plays the
	/// cancel sound and flashes the cost label red instead.
	/// </summary>
	public void unlockItem()
	{
		if (selectedItem.isUnlocked())
		{
			return;
		}

		if (PlayerController.globalDogCoins >= selectedItem.cost)
		{
			EvilAudioManager.Self.PlaySFX("GLOBAL", "confirm", EvilAudioManager.LoopType.NoLoop);
			TorletraProfileSavegame.removeDogCoins(selectedItem.cost);
			refreshCoinsLabel();

			selectedItem.unlock();

			infoBoxButton.SetActive(false);
		}
		else
		{
			EvilAudioManager.Self.PlaySFX("GLOBAL", "cancel", EvilAudioManager.LoopType.NoLoop);
			UtilityMethods.flashToColor(infoBoxCost.gameObject, Color.white, Color.red, 1, "flash", false, string.Empty);
		}
	}

	/// <summary>
	/// Frame counter for the staged setup in Update: 0 runs init, 1 hides every button, 2
	/// re-anchors the selected tab's buttons, 3 repositions the table, and 6 shows the buttons and
	/// centres the view. The counter stops at 11.
	/// </summary>
	int _init;

	void Update()
	{
		if (_init == 0)
		{
			init();
		}

		if (_init == 1)
		{
			foreach (UnlockableItemsManager.Item.Type key in buttons.Keys)
			{
				foreach (UnlockableStoreItemButtonGui itembutton in buttons[key])
				{
					UIButton btn      = itembutton.GetComponent<UIButton>();
					if (btn != null)
					{
						btn.defaultColor  = Color.white;
						btn.tweenTarget   = null;
					}

					itembutton.GetComponent<UIWidget>().alpha = 0;
				}
			}
		}

		if (_init <= 10)
		{
			if (_init == 2)
			{
				if (buttons.ContainsKey(selectedTab))
				{
					for (int i = 0; i < buttons[selectedTab].Count; i++)
					{
						UIWidget w    = buttons[selectedTab][i].GetComponent<UIWidget>();
						w.ResetAnchors();
						w.UpdateAnchors();
					}
				}
			}
			if (_init == 3)
			{
				UITable t         = GetComponentInChildren<UITable>();
				t.enabled         = true;
				t.repositionNow   = true;
			}
			if (_init == 6)
			{
				foreach (UnlockableItemsManager.Item.Type key in buttons.Keys)
				{
					foreach (UnlockableStoreItemButtonGui itembutton in buttons[key])
					{
						itembutton.GetComponent<UIWidget>().alpha = 1;
					}
				}

				refreshScrollview();
			}
			_init++;
		}

		// Any Confirm press, from the system player or from a playing player, tries to buy the
		// shown item and ends this frame's work.
		if (selectedItem != null)
		{
			if (Rewired.ReInput.players.SystemPlayer.GetButtonDown("Confirm"))
			{
				unlockItem();
				return;
			}

			foreach (GamePlayManager.PlayerEntity player in GamePlayManager.Self.playingPlayers)
				if (player.playerRewiredInput.GetButtonDown("Confirm"))
			{
				unlockItem();
				return;
			}
		}

		// Selecting an item while the bottom row has focus gives focus back to the grid at its
		// last position.
		if (selectedItem != null && bottomSelector.isActive)
		{
			bottomSelector.disableSelector();
			itemsSelector.enableSelector(false);
		}
	}

	void LateUpdate()
	{
		// selectionChanged is set by the selector's cursor moves during this frame's Update, so
		// the view recentres after each move.
		if (selector.selectionChanged)
		{
			refreshScrollview();
		}
	}

	void refreshScrollview()
	{
		if (UnlockableItemsManager.Self.items.Count == 0)
		{
			return;
		}

		if (buttons.ContainsKey(selectedTab))
		{
			// Keeps the centred slot within the middle rows. With 15 buttons and 5 columns, the
			// first clamp maps index 2 to 5 and index 13 to 9. The second clamp keeps the index
			// valid when a list is too short for the first range.
			int newX        = Mathf.Clamp(selector.selectedI, columns, buttons[selectedTab].Count - 1 - columns);

			newX = Mathf.Clamp(newX, 0, buttons[selectedTab].Count - 1);

			centerOnChild.CenterOn(buttons[selectedTab][newX].transform);
		}
	}

	public void destroy()
	{
		Destroy(gameObject);
	}

	public void onBackClick()
	{
		if (onBack != null)
		{
			onBack();
		}
	}
}
