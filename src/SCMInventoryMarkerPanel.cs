/*
 * Stores the owning inventory screen for subclasses, then runs the marker panel's own setup.
 */
using UnityEngine;

public class SCMInventoryMarkerPanel : SCMMarkerPanel {

    protected SCMInventory guiInventory;

    public virtual void init(SCMInventory inventory, PlayerController _ownerPlayer) {
        guiInventory = inventory;
        initializePanel(_ownerPlayer);
    }
}
