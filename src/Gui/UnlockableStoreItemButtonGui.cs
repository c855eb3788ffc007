/*
 * Creates one store slot under a parent, shows its item's icon, and switches on the unlocked
 * overlay once the item reports itself unlocked. Slots without an item are either the secret
 * placeholder or invisible filler.
 */
using UnityEngine;

public class UnlockableStoreItemButtonGui : MonoBehaviour
{
	public delegate void OnSelection(UnlockableItemsManager.Item item);

	public UITexture                           icon;

	public UITexture                           unlockedTexture;
	public UISprite                            unlockedBackground;

	public Texture                             secretTexture;

	UnlockableItemsManager.Item                item;
	OnSelection                                onSelection;

	public static UnlockableStoreItemButtonGui create(GameObject parent, UnlockableItemsManager.Item item, OnSelection onSelection, bool secrets = false)
	{
		GameObject container              = NGUITools.AddChild(parent, Resources.Load("Gui/UnlockableStoreItemButtonGui") as GameObject);

		UnlockableStoreItemButtonGui gui  = container.GetComponent<UnlockableStoreItemButtonGui>();
		gui.item                          = item;
		gui.onSelection                   = onSelection;

		// Filler slots are made fully transparent and lose their UIButton immediately rather than
		// at frame end, so they cannot be clicked. Secret placeholders only swap in the secret
		// icon.
		if (item == null)
		{
			if (!secrets)
			{
				UIWidget[] widgets = gui.GetComponentsInChildren<UIWidget>(true);

				foreach (UIWidget w in widgets)
				{
					w.color           = Color.clear;
				}

				DestroyImmediate(gui.GetComponent<UIButton>());
				gui.onSelection       = null;
			}

			else
			{
				gui.icon.mainTexture  = gui.secretTexture;
			}
		}
		else
		{
			gui.GetComponent<SimpleGameMenuButtonBehaviour>().setOnClick((GameObject sender)=>{
				if (onSelection != null)
				{
					onSelection(item);
				}
			});
		}

		return gui;
	}

	void Start()
	{
		if (item == null)
		{
			return;
		}

		icon.mainTexture                = item.storeIcon;

		icon.uvRect                     = item.storeIconRect;
	}

	void Update()
	{
		// Polled every frame, so an item unlocked elsewhere shows its overlay without any
		// callback; unlocked returns early after the first time.
		if (item != null && item.isUnlocked())
		{
			unlocked();
		}
	}

	public void unlocked()
	{
		if (unlockedTexture.enabled)
		{
			return;
		}

		unlockedTexture.enabled         = true;
		unlockedBackground.enabled      = true;
	}
}
