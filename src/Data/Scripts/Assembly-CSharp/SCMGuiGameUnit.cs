/*
 * Handles clicks and drags on one inventory item widget, using the owning SCMInventoryPanel's
 * player input to choose the action. Equip Item equips or unequips equipment, or sets a
 * non-equipment item as the panel's move source. Drop Item sells the item in sell mode and drops
 * it otherwise.
 */
using UnityEngine;

public class SCMGuiGameUnit : MonoBehaviour
{
    public SCMInventoryPanel panel;
    private GuiGameUnit guiGameUnit;

    private void Start()
    {
        guiGameUnit = GetComponent<GuiGameUnit>();
        panel = GetComponentInParent<SCMInventoryPanel>();
    }

    private void OnClick()
    {
        if (panel.getPanelOwner().inputPlayer.GetButtonUp("Equip Item"))
        {
            pickItem();
        }
        else if (panel.getPanelOwner().inputPlayer.GetButtonUp("Drop Item"))
        {
            dropItem();
        }
    }

    private void pickItem()
    {
        if (guiGameUnit.gameUnit.isTagged("Equipment"))
        {
            InventorySlotContainer containerToEquipFrom;
            int slotToEquipFrom = -1;

            // isCurrentlyEquipped returns the equipped container and slot through its out
            // arguments, and unequipItem uses them. An item that is not equipped is equipped from
            // its slot in the shared Default container.
            if (!panel.getPanelOwner().isCurrentlyEquipped(guiGameUnit.gameUnit, out containerToEquipFrom, out slotToEquipFrom))
            {
                panel.getPanelOwner().equipItem(BelsalorGameplay.sharedInventory.rpgUnit.inventory["Default"], guiGameUnit.guiInventorySlot.slot);
            }
            else
            {
                panel.getPanelOwner().unequipItem(containerToEquipFrom, slotToEquipFrom);
            }
        }
        else
        {
            panel.setMoveSource(guiGameUnit.guiInventorySlot.inventorySlotContainer.containerName, guiGameUnit.guiInventorySlot.slot);
        }
    }

    private void dropItem()
    {
        if (SCMInventory.sellModeEnabled)
        {
            panel.getPanelOwner().sellInventoryItem(guiGameUnit.gameUnit);
        }
        else
        {
            panel.getPanelOwner().dropInventoryItem(guiGameUnit.gameUnit);
        }
    }

    void OnDragStart()
    {
        // Depth goes up by 10 during a drag and down by 10 at its end, so a full drag leaves depth
        // unchanged.
        GetComponent<UIWidget>().depth += 10;

        EvilAudioManager.Self.PlaySFX("GLOBAL", "beginItemDrag", EvilAudioManager.LoopType.NoLoop);
    }

    void OnDragEnd()
    {
        GetComponent<UIWidget>().depth -= 10;

        EvilAudioManager.Self.PlaySFX("GLOBAL", "dropItemDrag", EvilAudioManager.LoopType.NoLoop);
    }
}
