/*
 * Groups an RPG unit's named slot containers and routes each slot operation to the container with
 * that name. The indexer returns null for an unknown name. The other helpers index the dictionary
 * directly, so an unknown name throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inventory {

    public RPGUnit parentRPGUnit;
    public Dictionary<string, InventorySlotContainer> containers;

    /// <summary>
    /// A null parent is allowed; containers then skip the RPG unit equip and unequip calls.
    /// </summary>
    public Inventory() : this(null) { }
    public Inventory(RPGUnit _parentRPGUnit) {
        parentRPGUnit = _parentRPGUnit;
        containers = new Dictionary<string, InventorySlotContainer>();

    }

    /// <summary>
    /// Each container is cloned against the new inventory, so clones report to the new owner.
    /// Container clones copy tag and confirmation settings but not slot contents.
    /// </summary>
    public Inventory clone(RPGUnit _parentRPGUnit) {
        Inventory inew = new Inventory(_parentRPGUnit);
        foreach (KeyValuePair<string, InventorySlotContainer> k in containers) {
            inew.containers.Add(k.Key, k.Value.clone(inew));
        }
        return inew;
    }

    public void addInventoryContainer(string containerName, int containerCapacity, string allowedTags, string deniedTags) {
        // Assigning by key replaces any container already registered under that name.
        containers[containerName] = new InventorySlotContainer(containerName, containerCapacity, allowedTags, deniedTags, this);
    }

    public GameUnit addToSlot(string containerName, GameUnit element, int slotPos) {
        return containers[containerName].addToSlot(element, slotPos) ;
    }

    public int searchItem(string containerName, string RPGUnitName) {
        return containers[containerName].searchItem(RPGUnitName);
    }

    public GameUnit addToSlot(string containerName, GameUnit element) {
        return containers[containerName].addToSlot(element);
    }
    public GameUnit getfromSlot(string containerName, int slotPos) {
        return containers[containerName].getfromSlot(slotPos);
    }

    public bool isEmptySlot(string containerName, int slotPos) {
        return containers[containerName].isEmpty(slotPos);
    }

    public void setSlotTags(string containerName, int _slotPos, string _allowedTags, string _deniedTags, string requiresConfirmation="false") {
        containers[containerName].setSlotTags(_slotPos, _allowedTags, _deniedTags,requiresConfirmation);
    }

    public InventorySlotContainer this[string key] {
        get { if (containers.ContainsKey(key))  return containers[key]; return null; }
    }
        


}
