/*
 * Keeps named store stocks. Each entry maps a store item ID to a factory ID, a price and a
 * remaining quantity, and items are restocked or taken by ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameStoreObject {

    public string storeID;
    public string factoryID;
    public float cost;
    public int quantity;


    public InGameStoreObject(string _storeID, string _factoryID, float _cost, int _quantity) {
        storeID = _storeID;
        factoryID = _factoryID;
        cost = _cost;
        quantity = _quantity;
    }
}

public class InGameStore {

    public Dictionary<string, InGameStoreObject> storeObjects;

    public string storeName;

    public InGameStore(string name) {
        storeObjects = new Dictionary<string, InGameStoreObject>();
        storeName = name;
    }

    public void addObject(string storeID, string factoryID, float cost, int quantity) {
        if (storeObjects.ContainsKey(storeID)) {
            // Restocking an existing ID overwrites the price and adds to the quantity; the stored
            // factoryID is kept.
            storeObjects[storeID].cost = cost;
            storeObjects[storeID].quantity += quantity;
        } else {
            Debug.Log("Adding Object " + storeID);
            InGameStoreObject newO = new InGameStoreObject(storeID, factoryID, cost, quantity);
            storeObjects[storeID] = newO;
        }
    }

    public int getObject(string storeID, int quantity) {
        if(!storeObjects.ContainsKey(storeID)) return 0;
        // Takes as many as are in stock: with 3 in stock, a request for 5 returns 3 and leaves 0.
        // Unknown IDs return 0.
        int taken = Mathf.Min(storeObjects[storeID].quantity, quantity);
        storeObjects[storeID].quantity -= taken;
        return taken;
    }

}
