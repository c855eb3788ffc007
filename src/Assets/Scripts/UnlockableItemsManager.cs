/*
 * Holds the inspector list of unlockable characters and items with their unlock and discovery
 * state. This state is kept as integer flags in the profile savegame, under keys built from each
 * item's id. init must be called to build the id lookup and load every item's flags; until then,
 * and after reset, get returns null for every id. Start registers console commands that unlock,
 * lock or discover all items, or reset their discovery.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnlockableItemsManager : MonoBehaviour {
	private static UnlockableItemsManager 						_self;
	public List<UnlockableItemsManager.Item> 					items;
	

	
	private Dictionary<string, UnlockableItemsManager.Item> 	itemsDictionary = new Dictionary<string, UnlockableItemsManager.Item>();
	
	public static UnlockableItemsManager Self {
		get {
			return _self;
		}
	}

	[System.Serializable]
	public class Item {
		public enum Type {
			character,
			item
		}

		public enum Mode {
			locked,
			secret
		}

		public string 			id;
		public int				cost;
		public Item.Type 		type;
		public Item.Mode		mode;
		public Texture 			storeIcon;
		bool					unlocked;

		public Rect storeIconRect {
			get {
				switch( type ) {
					default:
						// Non-item types show a quarter-size region of the icon texture starting
						// at (0, 0.75); items show the whole texture.
						return new Rect( 0.0f, 0.75f, 0.25f, 0.25f );
					case Type.item:
						return new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
				}
			}
		}

		public bool isUnlocked() {
			return unlocked;
		}

		public void load() {
			if ( TorletraProfileSavegame.GetInt( "UnlockableItem." + id + ".unlocked" ) > 0 ) {
				// Also reports the unlock to the savegame's character tracking, for items as well
				// as characters.
				TorletraProfileSavegame.setCharacterBeenUnlocked( id );
				unlocked = true;
			} else
				unlocked = false;
			// Mode only moves from secret to locked, so resetDiscover clears the stored flag but
			// leaves an already loaded mode locked.
			if ( mode == Mode.secret ) {
				if ( TorletraProfileSavegame.GetInt( "UnlockableItem." + id + ".discovered" ) > 0 ) {
					mode = Mode.locked;
				}
			}
		}

		public void unlock() {
			unlocked = true;
			TorletraProfileSavegame.SetInt( "UnlockableItem." + id + ".unlocked", 1 );
		}
		public void @lock() {
			unlocked = false;
			TorletraProfileSavegame.SetInt( "UnlockableItem." + id + ".unlocked", 0 );
		}
		public void discover() {
			if ( mode != Mode.secret )
				return;
			TorletraProfileSavegame.SetInt( "UnlockableItem." + id + ".discovered", 1 );
			mode = Mode.locked;
		}
		
		public void resetDiscover() {
			TorletraProfileSavegame.SetInt( "UnlockableItem." + id + ".discovered", 0 );
		}
	}

	// Use this for initialization
	void Awake() {
		_self = this;
	}
	
	// Use this for initialization
	void Start () {
		Console.registerCommand( "unlockAllItems",(string command, string param, string[] parArray)=>{
			foreach( Item item in items ) {
				item.unlock();
			}
		}, string.Empty);

		Console.registerCommand( "discoverAllSecretItems",(string command, string param, string[] parArray)=>{
			foreach( Item item in items ) {
				item.discover();
			}
		}, string.Empty);

		Console.registerCommand( "lockAllItems",(string command, string param, string[] parArray)=>{
			foreach( Item item in items ) {
				item.@lock();
			}
		}, string.Empty);
		
		Console.registerCommand( "resetAllSecretItems",(string command, string param, string[] parArray)=>{
			foreach( Item item in items ) {
				item.resetDiscover();
			}
		}, string.Empty);
	}

	public void reset() {
		itemsDictionary.Clear();
	}
	
	public void init() {
		itemsDictionary.Clear();
		foreach( Item item in items ) {
			// Dictionary.Add throws on a duplicate id, which stops the loop before the remaining
			// items are loaded.
			itemsDictionary.Add( item.id, item );
			item.load();
		}
	}
	
	public int getSecretsCount( Item.Type type ) {
		int result = 0;
		foreach( Item item in items ) {
			// Counts only items still secret, that is, not yet discovered.
			if ( item.mode == Item.Mode.secret && item.type == type )
				result++;
		}
		return result;
	}

	public Item get( string id ) {
		if ( !itemsDictionary.ContainsKey( id ) )
			return null;
		return itemsDictionary[ id ];
	}
	
	[ContextMenu("ResetALL")]
	public void resetAll() {
		// Inspector context-menu action that writes unlocked and discovered flags of 0 for every
		// item; in-memory modes are not set back to secret.
		foreach( Item item in items ) {
			item.@lock();
			item.resetDiscover();
		}
	}
}
