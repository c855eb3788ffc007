/*
 * Drives one inventory container's slots inside the inventory screen. init binds every child slot
 * to the named container of a unit and registers it with that container, and OnDestroy reverses
 * this. When a slot is marked, the item buttons either act on the item directly or, if a move
 * source is pending on the shared SCMInventory, swap the source slot with this one. Hovering or
 * marking shows the item in the inspector.
 */
using UnityEngine;

public class SCMInventoryPanel : SCMInventoryMarkerPanel {

    public string containerName;

    protected GameUnit containerOwnerGameUnit;

    /// <summary>
    /// go can be a slot or another object; guiInvSlot is null for anything that is not a slot, and
    /// then no swap is possible.
    /// </summary>
    protected override void onMarked(GameObject go) {
        if (go == null) { return; }

        GuiInventorySlot guiInvSlot = go.GetComponent<GuiInventorySlot>();

        // Without a pending move, or when go is not a slot, the button sends pickItem to the item
        // under go, or to go itself if there is none; DontRequireReceiver avoids an error when
        // nothing handles it. With a pending move, both buttons swap the source slot with this
        // slot. A successful swap clears the move and refreshes the markers.
        if (ownerPlayerController.inputPlayer.GetButtonDown("Equip Item")) {
            if ((guiInventory.moveSrcContainer == null || guiInvSlot == null)) {
                GuiGameUnit guiGameUnit = go.GetComponentInChildren<GuiGameUnit>();
                if (guiGameUnit != null) {
                    guiGameUnit.SendMessage("pickItem", SendMessageOptions.DontRequireReceiver);
                }
                else {
                    go.SendMessage("pickItem", SendMessageOptions.DontRequireReceiver);
                }

            }
            else {
                CharacterController cc =containerOwnerGameUnit.connector.GetComponent<CharacterController>();
                if (cc.swapInventoryItems(guiInventory.moveSrcContainer, guiInventory.moveSrcSlot, this.containerName, guiInvSlot.slot)) {
                    guiInventory.moveSrcContainer = null;
                    guiInventory.updateSelection();
                }
            }

        }
        else if (ownerPlayerController.inputPlayer.GetButtonDown("Drop Item")) {
            if (guiInventory.moveSrcContainer == null || guiInvSlot == null) {
                GuiGameUnit guiGameUnit = go.GetComponentInChildren<GuiGameUnit>();
                if (guiGameUnit != null) {
                    guiGameUnit.SendMessage("dropItem", SendMessageOptions.DontRequireReceiver);
                }
                else {
                    go.SendMessage("dropItem", SendMessageOptions.DontRequireReceiver);
                }
            }
            else {
                CharacterController cc = containerOwnerGameUnit.connector.GetComponent<CharacterController>();
                if (cc.swapInventoryItems(guiInventory.moveSrcContainer, guiInventory.moveSrcSlot, this.containerName, guiInvSlot.slot)) {
                    guiInventory.moveSrcContainer = null;
                    guiInventory.updateSelection();
                }
            }
        }

        // Runs after the buttons, so after a successful swap has cleared the move, the inspector
        // shows the item now in this slot.
        if (guiInventory.moveSrcContainer == null || guiInvSlot == null) {
            GuiGameUnit guiGameUnit = go.GetComponentInChildren<GuiGameUnit>();
            if (guiGameUnit != null) {
                selected(guiGameUnit);
            }
        }
    }

    protected override void onHover(GameObject go) {
        if (go == null) { return; }

        GuiGameUnit guiGameUnit = go.GetComponent<GuiGameUnit>();
        if (guiGameUnit != null) {
            selected(guiGameUnit);
        }
    }

    /// <summary>
    /// Shows a half-transparent white marker over the source slot only when this panel holds the
    /// pending move's container; moveSrcSlot must index into slots.
    /// </summary>
    public override void updateSelectionMarker() {
        if (guiInventory.moveSrcContainer != null && guiInventory.moveSrcContainer == containerName) {
            moveSrcMarker.color = new Color(1, 1, 1, .5f);
            moveSrcMarker.transform.position = slots[guiInventory.moveSrcSlot].transform.position;
        }
        else {
            moveSrcMarker.color = Color.clear;
        }
    }

    /// <summary>
    /// Only logs an error; panels need the overload below, which names the container's owner.
    /// </summary>
    public override void init(SCMInventory inventory,PlayerController _ownerPlayer) {
        Debug.LogError("USE OTHER INIT FUNCTION!");
    }

    /// <summary>
    /// If the unit has no container named containerName, returns before binding and leaves the
    /// slots unbound. Inactive child slots are included in the binding.
    /// </summary>
    public void init(SCMInventory inventory,GameUnit _containerOwnerGameUnit, PlayerController _ownerPlayer) {
        base.init(inventory, _ownerPlayer);
        this.containerOwnerGameUnit = _containerOwnerGameUnit;

        if (!containerOwnerGameUnit.rpgUnit.inventory.containers.ContainsKey(containerName)) {
            return;
        }
        InventorySlotContainer cont = containerOwnerGameUnit.rpgUnit.inventory.containers[containerName];
        foreach (GuiInventorySlot slot in base.GetComponentsInChildren<GuiInventorySlot>(true)) {
            slot.container=containerName;
            slot.gameUnit=containerOwnerGameUnit;
            slot.InventoryRefresh();
            cont.addGUIslotToList(slot);
        }
    }

    /// <summary>
    /// Releases each slot, then calls clearGUIslotToList on the container, but only if the panel
    /// was ever bound to a unit.
    /// </summary>
    public void OnDestroy() {
        foreach (GuiInventorySlot slot in base.GetComponentsInChildren<GuiInventorySlot>(true)) {
            slot.OnDestroy();
        }
        //get inventory container
        if (this.containerOwnerGameUnit != null) {
            InventorySlotContainer cont = this.containerOwnerGameUnit.rpgUnit.inventory[containerName];
            if (cont != null) {
                cont.clearGUIslotToList();
            }
        }
    }

    /// <summary>
    /// Records the pending move on the shared inventory screen, which every panel reads, then
    /// refreshes this panel's selection.
    /// </summary>
    public void setMoveSource(string container, int slot) {
        guiInventory.moveSrcContainer = container;
        guiInventory.moveSrcSlot = slot;

        updateSelection();
    }

    private void selected(GuiGameUnit ggu) {
        //set item inspector
        guiInventory.inspectorGui.setItemInspector(ggu); //show text
        guiInventory.inspectorGui.toggleItemInspector(true, ownerPlayerController, ggu);
    }
}
