/*
 * Creates stores by ID on demand and keeps them in a static dictionary reached through the Self
 * instance. init must run before getStore and replaces any stores already created.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameStoreManager  {

    protected static InGameStoreManager _self;

    public static InGameStoreManager Self {
        get {
            if (_self == null) _self = new InGameStoreManager();
            return _self;
        }
    }

    public static Dictionary<string, InGameStore> stores;

    

    public static void init() {
        stores = new Dictionary<string, InGameStore>();
        registerConsoleCommands();
    }

    public InGameStore getStore(string storeID) {
        // An unknown ID creates and registers an empty store, so lookups never return null.
        if (stores.ContainsKey(storeID)) {
            return stores[storeID];
        } else {
            InGameStore st = new InGameStore(storeID);
            stores[storeID] = st;
            return st;
        }
    }

    public static void registerConsoleCommands() {
    }



}
