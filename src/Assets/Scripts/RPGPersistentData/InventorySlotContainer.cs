/*
 * A fixed-size array of item slots with tag filters and stack merging, used as storage for each
 * named container of an Inventory. Placing or removing an item updates the slot and the occupied
 * count. It also asks the owning RPG unit, when one is set, to equip or unequip, and sends
 * InventoryRefresh to registered listeners. On slots that need confirmation the change does not
 * happen at once; it is wrapped in a delegate handed to the RPG unit. While an inventory GUI is
 * open, these operations raise each registered GUI slot's grayedCounter, and animation-end
 * callbacks lower or reset it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventorySlotContainer {

    public delegate void EquipAnimationEndDelegate();
    public delegate void UnequipAnimationEndDelegate();
    public delegate void OtherSlotEquipAnimationEndDelegate();
    public delegate void OtherSlotUnequipAnimationEndDelegate();

    public delegate void EquipConfirmDelegate();
    public delegate void UnequipConfirmDelegate();
    /// <summary>
    /// Hold the callbacks built by the latest add or remove call and passed to the RPG unit; each
    /// new call overwrites them.
    /// </summary>
    private event EquipConfirmDelegate onEquipConfirm;
    private event UnequipConfirmDelegate onUnequipConfirm;

    private event EquipAnimationEndDelegate onEquipAnimEnd;
    private event UnequipAnimationEndDelegate onUnequipAnimEnd;
    private event OtherSlotEquipAnimationEndDelegate onOtherSlotEquipAnimEnd;
    private event OtherSlotUnequipAnimationEndDelegate onOtherSlotUnequipAnimEnd;


    public string containerName;
    public int capacity;
    public GameUnit[] slots;
    /// <summary>
    /// Counts non-null slots; only the add and remove paths and clear update it.
    /// </summary>
    public int occupiedSlotsCount;
    public string containerTagsAllowed;
    public string containerTagsDenied;
    /// <summary>
    /// Per-slot comma-separated tag lists, joined with the container-wide lists in checkType.
    /// </summary>
    public string[] slotsTagsAllowed;
    public string[] slotsTagsDenied;
    /// <summary>
    /// Per slot, whether add and remove wait for the RPG unit to invoke the confirm delegate before
    /// the slot changes.
    /// </summary>
    public bool[] requiresConfirmation;
    public Inventory parentInventory;

    /// <summary>
    /// Maps slot index to the GUI widget showing it; filled only while the GUI is open.
    /// </summary>
    private Dictionary<int, GuiInventorySlot> myGUIslots;
    private bool isMyGUIopen;
    

    private List<MonoBehaviour> listeners = new List<MonoBehaviour>();

    public void addGUIslotToList(GuiInventorySlot slot) {
        // Registering any GUI slot marks the GUI as open, which turns on grayedCounter updates in
        // add and remove.
        isMyGUIopen = true;
        // Dictionary.Add throws if that slot index is already registered, so clearGUIslotToList
        // must run before the GUI registers again.
        myGUIslots.Add(slot.slot, slot);
    }

    public void clearGUIslotToList() {
        isMyGUIopen = false;
        myGUIslots.Clear();
    }

    /// <summary>
    /// Leaves the arrays and GUI map null; slot operations need the full constructor.
    /// </summary>
    public InventorySlotContainer() {
        occupiedSlotsCount = 0;
    }

    public void setSlotTags(int slotPos, string allowedTags, string deniedTags, string _requiresConfirmation="false") {
        bool rc = false;
        // Only the exact lowercase string "true" enables confirmation; "True" or "yes" leave it
        // off.
        if (_requiresConfirmation == "true") rc = true;
        slotsTagsAllowed[slotPos] = allowedTags;
        slotsTagsDenied[slotPos] = deniedTags;
        requiresConfirmation[slotPos] = rc;
    }

    public InventorySlotContainer(string _containerName, int _capacity, string _containerAllowedTags, string _containerDeniedTags, Inventory myInventory) {
        myGUIslots = new Dictionary<int, GuiInventorySlot>();
        containerName = _containerName;
        capacity = _capacity;
        occupiedSlotsCount = 0;
        parentInventory = myInventory;
        slots = new GameUnit[_capacity];
        requiresConfirmation = new bool[_capacity];
        containerTagsAllowed = _containerAllowedTags;
        containerTagsDenied = _containerDeniedTags;
        slotsTagsAllowed = new string[_capacity];
        // Slot tag lists start empty, so they add nothing when joined with the container lists.
        for (int i = 0; i < _capacity; i++) slotsTagsAllowed[i] = string.Empty;
        slotsTagsDenied = new string[_capacity];
        for (int i = 0; i < _capacity; i++) slotsTagsDenied[i] = string.Empty;
    }

    /// <summary>
    /// Copies the container settings, per-slot tags and confirmation flags. The new slots array
    /// starts empty, and no GUI slots or listeners are carried over.
    /// </summary>
    public InventorySlotContainer clone(Inventory myInventory) {
        InventorySlotContainer nP = new InventorySlotContainer(containerName, capacity, containerTagsAllowed, containerTagsDenied, myInventory);
        for (int i = 0; i < slotsTagsAllowed.Length; i++) {
            nP.slotsTagsAllowed[i] = slotsTagsAllowed[i];
        }
        for (int i = 0; i < slotsTagsDenied.Length; i++) {
            nP.slotsTagsDenied[i] = slotsTagsDenied[i];
        }
        for (int i = 0; i < requiresConfirmation.Length; i++) {
            nP.requiresConfirmation[i] = requiresConfirmation[i];
        }
        return nP;
    }

     public bool checkType(GameUnit unit, int slotPos) {
        // Joining with a comma and splitting with RemoveEmptyEntries merges both lists and drops
        // blanks: "weapon" and "" give just ["weapon"].
        string tagsAllowed = containerTagsAllowed + ',' + slotsTagsAllowed[slotPos];
        string tagsDenied = containerTagsDenied + ',' + slotsTagsDenied[slotPos];
        string[] tagsA = tagsAllowed.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] tagsD = tagsDenied.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Any allowed tag wins, even over a denied one. With allowed "weapon" and denied "cursed",
        // a unit tagged both is accepted and one tagged only "cursed" is rejected. A unit tagged
        // only "armor" is also rejected. With no allowed tags, any unit without a denied tag
        // passes.
        foreach (string s in tagsA) {
            if (unit.isTagged(s)) return true;
        }
        foreach (string s in tagsD) {
            if (unit.isTagged(s)) return false;
        }
        if (tagsA.Length == 0) return true;
        return false;
    }

    public GameUnit addToSlot(GameUnit element, int slotPos) {
        // Returning the element unchanged tells the caller nothing was placed, because the index
        // is out of range or the tags reject it.
        if (slotPos > slots.Length - 1) return element;
        if (!checkType(element, slotPos)) return element;

        // check for stack merging
        if(element.connector.stackable && slots[slotPos] != null && element.rpgUnitName == slots[slotPos].rpgUnitName) {
            // A full merge uses up the incoming unit, so null means nothing is left over. After a
            // partial merge the reduced stack goes on to replace the slot's now-full item.
            if(mergeStacks(element, slots[slotPos])) {
                return null;
            }
        }
        
        // The previous occupant is captured before any change and returned at the end, so placing
        // into a filled slot swaps items.
        GameUnit slotElement = slots[slotPos];
        if (requiresConfirmation[slotPos])
        {
           // Nothing changes yet in this branch. Unequipping the old item, equipping the new one,
           // the slot write and the refresh all wait until the stored delegate is invoked.
           onEquipConfirm = delegate () {
                if (parentInventory.parentRPGUnit != null)
                {
                    if (slotElement != null)
                    {
                        parentInventory.parentRPGUnit.unequipItem(this, slotPos, slotElement, onUnequipConfirm, onUnequipAnimEnd, onOtherSlotUnequipAnimEnd);

                    }
                    parentInventory.parentRPGUnit.equipItem(this, slotPos, element, onEquipConfirm, onEquipAnimEnd, onOtherSlotEquipAnimEnd);
                }
                slots[slotPos] = element;
                // The count rises only when the slot was empty; a swap leaves it unchanged.
                if (slotElement == null) occupiedSlotsCount++;
                sendRefresh();
            };
        }
        else
        {
            // The no-op delegate still gives the RPG unit a callback to invoke.
            onEquipConfirm = delegate { };
            if (parentInventory.parentRPGUnit != null)
            {
                if (slotElement != null)
                {
                    parentInventory.parentRPGUnit.unequipItem(this, slotPos, slotElement, onUnequipConfirm, onUnequipAnimEnd, onOtherSlotUnequipAnimEnd);

                }
                parentInventory.parentRPGUnit.equipItem(this, slotPos, element, onEquipConfirm, onEquipAnimEnd, onOtherSlotEquipAnimEnd);
            }
            slots[slotPos] = element;
            if (slotElement == null) occupiedSlotsCount++;
            sendRefresh();
        }
        if (isMyGUIopen)
        {
            // Marks the GUI slot busy while the equip plays out.
            myGUIslots[slotPos].grayedCounter++;

            if (requiresConfirmation[slotPos])
            {
                // With confirmation, the slot's own animation end undoes this increment, for
                // example from 1 back to 0.
                onEquipAnimEnd = delegate ()
                {
                    if (isMyGUIopen) myGUIslots[slotPos].grayedCounter--;
                };
                onOtherSlotEquipAnimEnd = null;
            }
            else
            {
                // Without confirmation, the end of another slot's animation sets the counter to 0
                // instead of decrementing it.
                onOtherSlotEquipAnimEnd = delegate ()
                {
                    if (isMyGUIopen)
                    {
                        // the guiinventory has been redrawn while this unit was unequipping
                        // so we can leave the same color
                        myGUIslots[slotPos].grayedCounter = 0;
                    }
                };
                onEquipAnimEnd = null;
            }
        }
        else
        {
            onEquipAnimEnd = null;
            onOtherSlotEquipAnimEnd = null;
        }

        // Null when the slot was empty, otherwise the displaced item for the caller to keep.
        return slotElement;
    }

    public GameUnit addToSlot(GameUnit element) {

        // Stackable items first top up each stack with the same rpgUnitName, in slot order.
        // Example with a limit of 10, stacks of 7 and 9, adding 5: the first stack takes 3,
        // leaving 2. The second takes 1, leaving 1, which then needs a free slot.
        if (element.connector.stackable) {
            List<int> ind = searchMultipleItems(element.rpgUnitName);
            if(ind.Count != 0) {
                foreach(int i in ind) {
                    GameUnit slotStack = getfromSlot(i);
                    if(mergeStacks(element, slotStack)) 
                        return null;
                }
            }
        }


        GameUnit leftover = element;
        for (int i = 0; i < slots.Length; i++)
        {
            // Only empty slots whose tags accept the item are tried, so no swap happens here; if
            // none qualify, the item itself is returned.
            if (slots[i] == null && checkType(element, i))
            {
                leftover = addToSlot(element, i);
                break;
            }
        }
        // Refreshes listeners even when nothing was placed.
        sendRefresh();
        return leftover;
    }

    public int getFreeSlot() {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                return i;
            }
        }
        // -1 means every slot is occupied.
        return -1;
    }

    public int searchItem(string RPGUnitName) {
        for (int i = 0; i < slots.Length; i++) {
            if (slots[i] != null && slots[i].rpgUnitName == RPGUnitName) return i;
        }
        // Returns the first matching index, or -1.
        return -1;
    }

    public int searchSpecificItem(GameUnit gu) {
        for (int i = 0; i < slots.Length; i++) {
            // Matches on the RPG unit's unitID, finding one particular item rather than any item
            // of that name.
            if (slots[i] != null && slots[i].rpgUnit.unitID == gu.rpgUnit.unitID) return i;
        }
        return -1;
    }

    public List<int> searchMultipleItems(string RPGUnitName) {
        List<int> output = new List<int>();
        for (int i = 0; i < slots.Length; i++) {
            if (slots[i] != null && slots[i].rpgUnitName == RPGUnitName) output.Add(i);
        }
        return output;
    }

    public List<int> searchMultipleItemsByTag(string genericType) {
        List<int> output = new List<int>();
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].isTagged(genericType)) output.Add(i);
        }
        return output;
    }

    private bool mergeStacks(GameUnit fromStack, GameUnit toStack) {
        if(fromStack == toStack) return true;  // null to null, or null to empty
        if(toStack == null) return false;
        // Space left in the target, rounded to whole items: limit 20 and size 15 give 5.
        int remainingStackSpace = Mathf.RoundToInt(toStack["Stacks"]["Stack Limit"].asFloat - toStack["Stacks"]["Stack Size"].asFloat);
        // A full target takes nothing.
        if(remainingStackSpace == 0) return false;
        int stackSize = Mathf.RoundToInt(fromStack["Stacks"]["Stack Size"].asFloat);
        // With 5 free, an incoming 3 moves whole: the target becomes 18 and the source unit is
        // removed from the scene.
        if(stackSize <= remainingStackSpace) { // if quantity still fits, then move whole stack
            toStack.rpgUnit.objectStats["Stacks"]["Stack Size"].asFloat += stackSize;
            // Derived stats are recalculated after the stored stack size changes.
            toStack.rpgUnit.calculateStats();
            SceneManager.Self.RemoveGameUnit(fromStack, false);
            return true; // stack gone, hooray!
        } else { // more fast, we can't store all of it
            // An incoming 8 fills the target to 20 and keeps 3, so the source survives and false
            // is returned.
            toStack.rpgUnit.objectStats["Stacks"]["Stack Size"].asFloat += remainingStackSpace; // max, no further stacking possible
            fromStack.rpgUnit.objectStats["Stacks"]["Stack Size"].asFloat -= remainingStackSpace; // whatever's left
            toStack.rpgUnit.calculateStats();
            fromStack.rpgUnit.calculateStats();
            return false; // stack survived, yay :/
        }
    }


    public GameUnit getfromSlot(int slotPos) {
        return slots[slotPos];
    }


    public GameUnit removeFromSlot(int slotPos) {
        // Removing from an empty slot returns null and sends no callbacks.
        if (slots[slotPos] == null) return null;
        GameUnit retObj = slots[slotPos];

        if (requiresConfirmation[slotPos])
        {
            
            // With confirmation, the slot clears only when the RPG unit invokes this delegate,
            // though the item is returned at once.
            onUnequipConfirm = delegate () 
            {
                slots[slotPos] = null;
                occupiedSlotsCount--;
                sendRefresh();
            };
        }
        else
        {
            onUnequipConfirm = delegate { };
            slots[slotPos] = null;
            occupiedSlotsCount--;
            sendRefresh();
        }

        if (isMyGUIopen)
        {
            // Same grayedCounter handling as in addToSlot: a decrement on the slot's own animation
            // end with confirmation, and a reset to 0 on another slot's animation end without it.
            myGUIslots[slotPos].grayedCounter++;
            if (requiresConfirmation[slotPos])
            {
                
                onUnequipAnimEnd = delegate ()
                {
                    if (isMyGUIopen) myGUIslots[slotPos].grayedCounter--;
                };
                onOtherSlotUnequipAnimEnd = null;
            }
            else
            {
                onOtherSlotUnequipAnimEnd = delegate ()
                {
                    if (isMyGUIopen) myGUIslots[slotPos].grayedCounter =0;
                };
                onUnequipAnimEnd = null;
            }

        }
        else
        {
            onUnequipAnimEnd = null;
            onOtherSlotUnequipAnimEnd = null;
        }

        if (parentInventory.parentRPGUnit != null)
        {
            // Unlike addToSlot's confirmed branch, the unequip request is sent right away, once
            // the callbacks are prepared.
            parentInventory.parentRPGUnit.unequipItem(this, slotPos, retObj, onUnequipConfirm, onUnequipAnimEnd, onOtherSlotUnequipAnimEnd);
        }
        

        return retObj;
    }

    public bool isEmpty(int slotPos) { return slots[slotPos] == null; }
    /// <summary>
    /// Per-slot occupancy; the overload without an index compares the running count with capacity.
    /// </summary>
    public bool isFull(int slotPos) { return slots[slotPos] != null; }
    public bool isFull() { return capacity == occupiedSlotsCount; }

    public bool alreadyEquipped(GameUnit element) {
        for (int i = 0; i < slots.Length; i++)
        {
            // Matches by gameUnitID, so any item sharing that ID counts, not only this instance.
            if (slots[i] != null && slots[i].gameUnitID == element.gameUnitID) return true;
        }
        return false;
    }

    public void clear() {
        // Replaces the array without unequip calls, GUI updates or refresh messages.
        slots = new GameUnit[capacity];
        occupiedSlotsCount = 0;
    }

    public void registerListener(MonoBehaviour listener) {
        // Duplicates are ignored, so a listener is not refreshed twice.
        if (!listeners.Contains(listener)) listeners.Add(listener);
    }

    public void unregisterListener(MonoBehaviour listener) {
        if (listeners.Contains(listener)) listeners.Remove(listener);
    }

    public void sendRefresh() {
        // Listeners get InventoryRefresh through Unity's SendMessage, which logs an error if no
        // component on their object has that method.
        foreach (MonoBehaviour listen in listeners) 
            listen.SendMessage("InventoryRefresh");
    }
}
