/*
 * Warms the ResourceManager pools before play. loadStats fills infos from a space-aligned text
 * table, and setupLists fills the bullet, combat, effect and per-category object name lists by
 * scanning prefab folders under Application.dataPath. prepool then asks for pool entries for the
 * currency variants, every listed prefab and every infos row, so those lists and infos must be
 * filled first, whether by those context-menu commands or in the inspector. The static Self
 * accessor is only set once Start has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;	 
using System.IO;
  
    public class PrepoolManager : MonoBehaviour {
    
        [System.Serializable]
        public class PoolInfo {
            public string id;
            public int number;
        }
        
        [System.Serializable]
        public class PrefabLists{
            public string objectsDirectory;
            public List<string> standardObjects;
            public List<string> protectedObjects;
            
            public PrefabLists(string directory){
            	objectsDirectory = directory;
            }
        }
    
    	/// <summary>
    	/// Set in Start, so Self returns null until an instance has started, and the last instance
    	/// to start replaces any earlier one.
    	/// </summary>
    	private static PrepoolManager _self;
    	
    	/// <summary>
    	/// Explicit per-resource pool sizes, rebuilt from poolerstats.txt by loadStats and pooled
    	/// last in prepool.
    	/// </summary>
    	public PoolInfo[] infos;
    	/// <summary>
    	/// Pool sizes per category, used by prepool for every prefab in the matching list.
    	/// </summary>
    	public int coinPrePool;
        public int dogCookiesPrepool;
        public int bulletsPrepool;
        public int combatZonesPrepool;
        public int effectsPrePool;
        public int genericPrePool;
        
        public List<string> bulletsList;
        public List<string> combatPrefabsList;
        public List<string> effectsList;
       
        public List<PrefabLists> objectsLists;
        
        /// <summary>
        /// Distinct names gathered through addGameUnit.
        /// </summary>
        private List<string> allGameUnits = new List<string>();
    
    	//	===========================================================
    		public static PrepoolManager Self{
    		get{
                return _self;
    		}
    	}
    //	===========================================================
    	private void Start () {
    		_self = this;
    	}
    
        /// <summary>
        /// Contains is a linear search, so adding a name that is already present does nothing.
        /// </summary>
        public void addGameUnit(string name){
            if(allGameUnits.Contains(name) == false){
                allGameUnits.Add(name);
            }
        }

	    [ContextMenu("load stats")]
	    public void loadStats ()
	    {
	         
			// Reads poolerstats.txt relative to the process working directory, and ReadAllText
			// throws if that file is absent.
			var poolInfos = new List<PoolInfo>();
	        // Open the file
	        string readText = System.IO.File.ReadAllText("poolerstats.txt");
	 
	        // Read the file line by line, skipping the header.
	        int count = 0;
			// Splitting on '\n' alone leaves any '\r' at the end of each line, and int.Parse
			// tolerates that as trailing white space.
			foreach (string rawLine in readText.Split('\n'))
			{
				System.Text.RegularExpressions.RegexOptions options = 0;
				// Collapses each run of two or more spaces into one, so column padding becomes a
				// single separator; for example "coin1    a   b  12" becomes "coin1 a b 12", which
				// gives id coin1 and number 12. Tabs are left as they are.
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[ ]{2,}", options);
			               				
				string  line = regex.Replace( rawLine,  " " ) ;
			   
		        // count exists only to detect the first line, which is treated as a header and
		        // dropped.
		        if (count == 0)
		        {
		            count++;
		            continue;
		        }
		        
		        // Only truly empty lines are skipped; a line of spaces collapses to " " and then
		        // has too few fields, so the index below throws.
		        if (string.IsNullOrEmpty(line))
		        {
		            continue;
		        }
		       
		        PoolInfo node = new PoolInfo();
		     
		                    node.id = line.Split(' ')[0];
		                    // The fourth space-separated field is the count, and int.Parse throws
		                    // FormatException if it is not an integer.
		                    node.number = int.Parse(line.Split(' ')[3]);
		
		                    poolInfos.Add(node);
		        count++;
		    }
		    
		    // Replaces the whole array, discarding any sizes set earlier in the inspector.
		    infos = poolInfos.ToArray();
	    }
	    
	    /// <summary>
	    /// Rebuilds every list from disk. The Substring removes the 7 characters of ".prefab", so
	    /// "Laser.prefab" becomes "Laser". A missing folder makes GetFiles throw
	    /// DirectoryNotFoundException.
	    /// </summary>
	    [ContextMenu("setup prefab lists")]
	    public void setupLists(){
	    	bulletsList = new List<string>();
	    	combatPrefabsList = new List<string>();
	    	effectsList = new List<string>();
	    	
			var di = new DirectoryInfo(Application.dataPath + "/Contents/Prefabs/Resources/StaticObjects/Bullets/");
            var files = di.GetFiles("*.prefab");
            
            foreach (var file in files)
            {
            	bulletsList.Add(file.Name.Substring(0, file.Name.Length - 7));
            }
	    	
			di = new DirectoryInfo(Application.dataPath + "/Contents/Prefabs/Resources/StaticObjects/CombatPrefabs/");
            files = di.GetFiles("*.prefab");
            
            foreach (var file in files)
            {
            	combatPrefabsList.Add(file.Name.Substring(0, file.Name.Length - 7));
            }
	    	
			di = new DirectoryInfo(Application.dataPath + "/Contents/Prefabs/Resources/StaticObjects/Effects/");
            files = di.GetFiles("*.prefab");
            
            foreach (var file in files)
            {
            	effectsList.Add(file.Name.Substring(0, file.Name.Length - 7));
            }
            
            // Each of these nine categories must have both its own folder and a Protected
            // subfolder, or the scan below throws.
            objectsLists = new List<PrefabLists>();
            
            objectsLists.Add(new PrefabLists("Chests"));
            objectsLists.Add(new PrefabLists("CustomEntities"));
            objectsLists.Add(new PrefabLists("EquipChests"));
            objectsLists.Add(new PrefabLists("EquipHats"));
            objectsLists.Add(new PrefabLists("EquipItems"));
            objectsLists.Add(new PrefabLists("EquipOffhands"));
            objectsLists.Add(new PrefabLists("EquipPants"));
            objectsLists.Add(new PrefabLists("EquipTrinkets"));
            objectsLists.Add(new PrefabLists("Throwables"));
            
            foreach (var list in  objectsLists){
				list.standardObjects = new List<string>();
				list.protectedObjects = new List<string>();

				// Names are stored without the path, and prepool rebuilds the Resources-relative
				// path "Objects/Objects/<dir>/" from objectsDirectory.
				di = new DirectoryInfo(Application.dataPath + "/Contents/Prefabs/Resources/Objects/Objects/"+list.objectsDirectory+"/");
	            files = di.GetFiles("*.prefab");
	            
	            foreach (var file in files)
	            {
	            	list.standardObjects.Add(file.Name.Substring(0, file.Name.Length - 7));
	            }
	            
	            di = new DirectoryInfo(Application.dataPath + "/Contents/Prefabs/Resources/Objects/Objects/"+list.objectsDirectory+"/Protected/");
	            files = di.GetFiles("*.prefab");
	            
	            foreach (var file in files)
	            {
	            	list.protectedObjects.Add(file.Name.Substring(0, file.Name.Length - 7));
	            }
            }
            

            
	    }
	    
	    public void prepool(){
	    	
	    	string suffix = string.Empty;
            // The suffix grows by one "0" per pass. Six passes pool coin1 through coin100000 and
            // coin5 through coin500000; the dog cookies stop at pass 4, which gives dogCookie1
            // through dogCookie1000 and dogCookie5 through dogCookie5000.
            for (int i = 1; i <= 6; i++)
            {
                poolObject("StaticObjects/Currency/coin1" + suffix, coinPrePool);
                poolObject("StaticObjects/Currency/coin5" + suffix, coinPrePool);
                if (i <= 4)
                {
                    poolObject("StaticObjects/Currency/dogCookie1" + suffix, dogCookiesPrepool);
                    poolObject("StaticObjects/Currency/dogCookie5" + suffix, dogCookiesPrepool);
                }
                suffix += "0";
            }
            
            
            foreach(string name in bulletsList){
            	poolObject("StaticObjects/Bullets/" + name, bulletsPrepool);
            }
            
            foreach(string name in combatPrefabsList){
            	poolObject("StaticObjects/CombatPrefabs/" + name, combatZonesPrepool);
            }
            
            foreach(string name in effectsList){
            	poolObject("StaticObjects/Effects/" + name, effectsPrePool);
            }
	    	
	    	foreach(PrefabLists pl  in objectsLists){
	    		foreach(string objectName in pl.standardObjects){
	    			poolObject("Objects/Objects/" + pl.objectsDirectory +"/"+ objectName, genericPrePool);
	    		}
	    		foreach(string objectName in pl.protectedObjects){
	    			poolObject("Objects/Objects/" + pl.objectsDirectory +"/Protected/"+ objectName, genericPrePool);
	    		}
	    	}
	    	
	    	// Each id is used as-is as the resource path, and a null infos array makes this loop
	    	// throw.
	    	foreach (PoolInfo p in infos)
	            {
	                poolObject(p.id, p.number);
	            }
	            
	        // Objects in selectedFew are activated now, then freed, destroyed and cleared in the
	        // callback given to Easing.easeNextFrame under the key "pooler"; the Clear stops a
	        // later prepool from handling them again.
	        foreach(var obj in selectedFew)
	        {
	            obj.SetActive(true);
	        }
	
	        Easing.easeNextFrame("pooler", delegate (Easing es) {
	            foreach(var obj in selectedFew)
	            {
	                ResourceManager.freeGameObject(obj, false);
	                DestroyImmediate(obj);
	            }
	            selectedFew.Clear();
	        }, RenderTimerType.UnityUpdate);
	    }
	    
	    private List<GameObject> selectedFew = new List<GameObject>();
        /// <summary>
        /// The prefab is registered with ResourceManager only when searchResource finds it.
        /// populateFreeGameObjectPool is called with the name and quantity either way.
        /// </summary>
        private void poolObject(string name, int quantity)
        {
            GameObject objToPoolate = GamePrefabEditorSavedata.searchResource(name);
            if (objToPoolate != null)
            {
                ResourceManager.preloadGameObject(name, objToPoolate);
            }
            ResourceManager.populateFreeGameObjectPool(name, quantity);
        }
    }
