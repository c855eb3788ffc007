/*
 * Keeps one player profile in a static field and exposes static getters and setters over its
 * fields. The profile is written under savegamePath with BinaryFormatter and a custom binder.
 * Loading tries the .savegame file, then .backup.savegame, then .campaign. A failed read renames
 * the file with a .corrupted suffix, moves a backup into place if one exists, and retries. The
 * deserialization constructor reads keys according to the stored version, migrating older profiles
 * and rebuilding belief trees when the belief version differs. Many setters call scheduleSave,
 * which only raises SavegameUtility.saveAtFrameEnd. Demo export and import copy slots 1 to 3
 * between the profile folder and demoSavegamesPath.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TorletraProfileSavegame : ISerializable{

	/// <summary>
	/// The one profile that every static accessor reads. load replaces it and delete sets it to
	/// null, after which only getExperienceLevel and isSavegameLoaded avoid dereferencing it.
	/// </summary>
	private		static	TorletraProfileSavegame			savegame				=	new TorletraProfileSavegame();
	private				string						name					=	null;
	/// <summary>
	/// A relative path, so it resolves against the process working directory.
	/// </summary>
	public	static		string						demoSavegamesPath		=	"./DemoConfig/";

	/// <summary>
	/// Field initializers run inside the deserialization constructor too, so a loaded profile
	/// always holds 10 here and is written back as version 10. A higher value needs a matching v
	/// &gt;= branch that reads the new keys.
	/// </summary>
	private 			int 						version					= 10;

	private	List<string>							unlockedLevels			= new List<string>();

	/// <summary>
	/// Backing store for the SetString/GetInt-style helpers. Numbers and bools are kept as their
	/// ToString text and parsed back with Convert.
	/// </summary>
	public	Dictionary<string, string>				data					= new Dictionary<string, string>();
	
	public 	BeliefTree[]							savedBeliefTrees;
	/// <summary>
	/// One flag per belief tree, seven entries when created here. It stays null until loading or
	/// initBeliefUnlockStatuses fills it.
	/// </summary>
	public 	bool[] 									beliefUnlockStatuses	= null;
	private	Dictionary<string, GameUnitEditorSavedata> challengePlayers		= new Dictionary<string,GameUnitEditorSavedata>();
	public	int										challengeMoneys			= 0;
	public	int										dogCoins				= 0;
	public	int										gameDifficulty			= 1;
	public	int										experiencePoints		= 0;
	public	int										experienceLevel			= 1;
	
	public	int										dogPointsFromQuests	= 0;
	public	int										dogPointsFromFlasks		= 0;
	/// <summary>
	/// This initializer reads GameOptions.Self whenever any instance is constructed, including
	/// during deserialization.
	/// </summary>
	public	int										unspentDogPoints		= GameOptions.Self.dogPointsPerLevel;
	public 	int 									beliefsVersion; 

	public	float									minimapOpacity			= 0.6f;
	public	string									campaignPosition;
	public	string									challengePosition;

	public	double									playtime				= 0;

	private	Dictionary<int,string>					campaignPlayerSelection	= new Dictionary<int,string>();

	public	GameUnitEditorSavedata					sharedInventory			= null;

	/// <summary>
	/// An opaque blob passed to GlobalVariablesManager on load and replaced through
	/// setGlobalVariables.
	/// </summary>
	private byte[]									globalVariables;
	
	//************************************>	SAVE STUFF	<************************************//
	protected TorletraProfileSavegame ()
	{
	}

	/// <summary>
	/// Each key is read only when the file's version is high enough to contain it. Keys an older
	/// file lacks keep their initializer values; for example, a version-5 file keeps dogCoins
	/// migration, experienceLevel 1 and default belief data.
	/// </summary>
	protected TorletraProfileSavegame (SerializationInfo info, StreamingContext context)
	{
		//Start off by clearing belief PSN saved savedata, since there's no virtual function for static constructors in C#, we need to do it this way.
		BeliefTreeManager.clearSavedBeliefPerks();
		
		// v is the file's version; this.version keeps its initializer.
		int v 				= info.GetInt32("version");
		name 				= info.GetString("name");
		unlockedLevels 		= (List<string>)info.GetValue ("unlockedLevels", typeof(List<string>));;
		data 				= (Dictionary<string, string>)info.GetValue ("data", typeof(Dictionary<string, string>));
		if (v >= 1) {
			challengePlayers 	= (Dictionary<string, GameUnitEditorSavedata>)info.GetValue ("challengePlayers", typeof(Dictionary<string, GameUnitEditorSavedata>));
			challengeMoneys		= info.GetInt32("challengeMoneys");
		}
		if (v >= 2) {
			playtime			= info.GetDouble("playtime");
		}
		if (v >= 3) {
			campaignPosition	= info.GetString("campaignPosition");
			challengePosition	= info.GetString("challengePosition");
		}
		if (v >= 4) {
			gameDifficulty		= info.GetInt16("difficulty");
		}
		if (v >=5) {
			minimapOpacity		= info.GetSingle("minimapOpacity");
		}
		// Profiles older than version 3 lose every unlocked level.
		if (v < 3) {
			unlockedLevels.Clear(); //a quick fix to reset levels on old versions of the profile since level select now uses the challenge level list. This will cause trouble when adding more levels to challenge game as it is.
		}
		if (v >= 6) {
			campaignPlayerSelection	= (Dictionary<int,string>)info.GetValue("campaignPlayerSelection", typeof(Dictionary<int,string>));
		}
		if (v >= 7) {
			sharedInventory			= (GameUnitEditorSavedata)info.GetValue("sharedInventory", typeof(GameUnitEditorSavedata));
		}
		// Before version 8, coins come from the "SCMcoins" entry in data, or 0 if that entry is
		// absent.
		if( v >= 8)	{
			dogCoins = info.GetInt32("dogCoins");
		}
		else {
			//Migrate old SCMcoins to new dogCoins.
			dogCoins = data.ContainsKey("SCMcoins") ? Convert.ToInt32(data["SCMcoins"]) : 0;
		}	
		
			
		if( v >= 9 )
		{
			experiencePoints = info.GetInt32("experiencePoints");
			experienceLevel = info.GetInt32("experienceLevel");
			dogPointsFromQuests = info.GetInt32("dogPointsFromExploration");
			dogPointsFromFlasks = info.GetInt32("dogPointsFromFlasks");
			unspentDogPoints = info.GetInt32("unspentDogPoints");
		}
		
		if( v >= 10)
		{
			this.globalVariables = (byte[])info.GetValue ("globalVariables", typeof(byte[]));
			// Global variables are pushed to their manager as soon as they are read, while the
			// profile is still being built.
			GlobalVariablesManager.Self.load(globalVariables);
			beliefUnlockStatuses = (bool[])info.GetValue("beliefUnlockStatuses", typeof(bool[]));
			// Unlock statuses must be non-null before any belief trees are built from them below.
			initBeliefUnlockStatuses();
			savedBeliefTrees = (BeliefTree[])info.GetValue("savedBeliefTrees", typeof(BeliefTree[]));
			int savedBeliefsVersion = info.GetInt32("beliefsVersion");
			// A non-numeric GameOptions.beliefsVersion throws here. The exception escapes
			// Deserialize into deserialize's catch, which then treats the file as corrupted.
			int beliefVersionFromCSV = int.Parse(GameOptions.beliefsVersion);
			if(beliefVersionFromCSV != savedBeliefsVersion )
			{
				// When the belief data version changed, trees are rebuilt and every point is
				// refunded: level × points per level + quest points + flask points. For example,
				// level 5 at 2 per level with 3 quest and 1 flask points gives 14.
				savedBeliefTrees = BeliefTreeManager.initBeliefs(beliefUnlockStatuses);
				unspentDogPoints = experienceLevel * GameOptions.Self.dogPointsPerLevel + dogPointsFromQuests + dogPointsFromFlasks;
			}
			// Storing the current version means the next save will not trigger the rebuild again.
			beliefsVersion = beliefVersionFromCSV;
		}
		else
		{
			// Profiles before version 10 get the default unlock flags and an empty global-variable
			// load.
			initBeliefUnlockStatuses();
			GlobalVariablesManager.Self.load(null);
		}
		// Covers pre-10 profiles and files whose stored tree array was null.
		if(savedBeliefTrees == null)
			savedBeliefTrees = BeliefTreeManager.initBeliefs(beliefUnlockStatuses);
	}

	private void initBeliefUnlockStatuses()
	{
		// Only tree 0 starts unlocked. An existing array is kept as is, whatever its length.
		if(beliefUnlockStatuses == null)
		{
			beliefUnlockStatuses = new bool[7];
			beliefUnlockStatuses[0] = true;
		}
	}


	public static int getCurrentSavegameVersion() { return savegame.version; }

	/// <summary>
	/// Key names must stay in step with the constructor. gameDifficulty is stored under
	/// "difficulty" and dogPointsFromQuests under "dogPointsFromExploration"; renaming either key
	/// breaks reading of existing files.
	/// </summary>
	public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
	{
		info.AddValue("version", this.version);
		info.AddValue("beliefsVersion", this.beliefsVersion);
		info.AddValue("name", this.name);
		info.AddValue("unlockedLevels", this.unlockedLevels);
		info.AddValue("data", this.data);
		info.AddValue("challengePlayers", this.challengePlayers);
		info.AddValue("savedBeliefTrees", this.savedBeliefTrees);
		info.AddValue("beliefUnlockStatuses", this.beliefUnlockStatuses);
		info.AddValue("challengeMoneys", this.challengeMoneys);
		info.AddValue("dogCoins", this.dogCoins);
		info.AddValue("playtime", this.playtime);
		info.AddValue("campaignPosition", this.campaignPosition);
		info.AddValue("challengePosition", this.challengePosition);
		info.AddValue("difficulty", this.gameDifficulty);
		info.AddValue("minimapOpacity", this.minimapOpacity);
		info.AddValue("campaignPlayerSelection", this.campaignPlayerSelection);
		info.AddValue("sharedInventory", this.sharedInventory);
		info.AddValue("experiencePoints", this.experiencePoints);
		info.AddValue("experienceLevel", this.experienceLevel);
		info.AddValue("dogPointsFromExploration", this.dogPointsFromQuests);
		info.AddValue("dogPointsFromFlasks", this.dogPointsFromFlasks);
		info.AddValue("unspentDogPoints", this.unspentDogPoints);
		info.AddValue("globalVariables", this.globalVariables);

	}

	private static string savegamePath {
		get {
			return PlayerProfileManager.savefilesPath;
		}
	}
	
	/// <summary>
	/// If the folder is missing it is created and the method returns, since nothing can be inside.
	/// Otherwise the demo files for slots 1 to 3 are deleted.
	/// </summary>
	public static void clearDemoSavegames()
	{
		if(!Directory.Exists(demoSavegamesPath)) {
			Directory.CreateDirectory(demoSavegamesPath);
			return;
		}
		
		if(File.Exists (demoSavegamesPath + "1.demo"))
			File.Delete (demoSavegamesPath + "1.demo");
		if(File.Exists (demoSavegamesPath + "2.demo"))
			File.Delete (demoSavegamesPath + "2.demo");
		if(File.Exists (demoSavegamesPath + "3.demo"))
			File.Delete (demoSavegamesPath + "3.demo");
		
		if(File.Exists (demoSavegamesPath + "3.demo"))
			File.Delete (demoSavegamesPath + "3.demo");
	}
	
	/// <summary>
	/// Only slots named 1, 2 and 3 are touched; their backup and .campaign files remain.
	/// </summary>
	public static void clearProfileSavegames()
	{		
		if(File.Exists (savegamePath + "1.savegame"))
			File.Delete (savegamePath + "1.savegame");
		if(File.Exists (savegamePath + "2.savegame"))
			File.Delete (savegamePath + "2.savegame");
		if(File.Exists (savegamePath + "3.savegame"))
			File.Delete (savegamePath + "3.savegame");
	}
	
	/// <summary>
	/// Returns false without touching the demo folder when no slot exists. Clearing first means a
	/// slot with no savegame leaves no stale demo behind.
	/// </summary>
	public static bool exportDemoSavegames()
	{
		if(!File.Exists (savegamePath + "1.savegame") &&
		   !File.Exists (savegamePath + "2.savegame") &&
		   !File.Exists (savegamePath + "3.savegame")) {
			return false;
		}
		clearDemoSavegames();
		
		if(File.Exists (savegamePath + "1.savegame"))
			File.Copy (savegamePath + "1.savegame", demoSavegamesPath + "1.demo", true);
		if(File.Exists (savegamePath + "2.savegame"))
			File.Copy (savegamePath + "2.savegame", demoSavegamesPath + "2.demo", true);
		if(File.Exists (savegamePath + "3.savegame"))
			File.Copy (savegamePath + "3.savegame", demoSavegamesPath + "3.demo", true);
		
		return true;
	}
	
	/// <summary>
	/// Makes the profile folder mirror the demo slots: a missing demo file deletes the matching
	/// savegame. Returns false with no change when the folder is absent or holds no demo files.
	/// </summary>
	public static bool importDemoSavegames()
	{
		if(!Directory.Exists (demoSavegamesPath))
			return false;
		if(!File.Exists (demoSavegamesPath + "1.demo") &&
		   !File.Exists (demoSavegamesPath + "2.demo") &&
		   !File.Exists (demoSavegamesPath + "3.demo")) {
			return false;
		}
		
		if(File.Exists (demoSavegamesPath + "1.demo"))
			File.Copy (demoSavegamesPath + "1.demo", savegamePath + "1.savegame", true);
		else if( File.Exists (savegamePath + "1.savegame"))
			File.Delete (savegamePath + "1.savegame");
		
		if(File.Exists (demoSavegamesPath + "2.demo"))
			File.Copy (demoSavegamesPath + "2.demo", savegamePath + "2.savegame", true);
		else if( File.Exists (savegamePath + "2.savegame"))
			File.Delete (savegamePath + "2.savegame");
		
		if(File.Exists (demoSavegamesPath + "3.demo"))
			File.Copy (demoSavegamesPath + "3.demo", savegamePath + "3.savegame", true);
		else if( File.Exists (savegamePath + "3.savegame"))
			File.Delete (savegamePath + "3.savegame");
		
		return true;
	}

	/// <summary>
	/// Returns true only when a new profile had to be created. The new profile is given the name
	/// and 1500 coins, then saved. The recursive load then reads that file back through the
	/// deserialization constructor, so belief trees and global variables are built the same way as
	/// for an existing profile; that inner call returns false.
	/// </summary>
	public static bool load(string name)
	{
		savegame = deserialize(name);
		
		if(savegame == null) {
			savegame = new TorletraProfileSavegame();
			savegame.name = name;
			
			UnlockableItemsManager.Self.init();
			savegame.dogCoins = 1500;
			saveAll();
			load(name); //Create. Then load created profile, thus running Belief model construction from PSN save data.
			return true;
		}

		UnlockableItemsManager.Self.init();
		return false;
	}

	/// <summary>
	/// File.Delete does nothing for a missing file, so any of the three may be absent. Clearing
	/// savegame afterwards leaves most accessors unusable until the next load.
	/// </summary>
	public static void delete(string name)
	{
		string path = savegamePath + name + ".savegame";
		string pathBackup = savegamePath + name + ".backup.savegame";
		string pathCampaign = savegamePath + name + ".campaign";
		File.Delete(path);
		File.Delete(pathBackup);
		File.Delete(pathCampaign);
		savegame = null;
		UnlockableItemsManager.Self.reset();
	}
	
	/// <summary>
	/// Returns null when none of the three files exists. The loaded profile's name is always set
	/// from saveName, not from the stored value.
	/// </summary>
	public static TorletraProfileSavegame deserialize(string saveName)
	{
		TorletraProfileSavegame sg = null;
		string path = savegamePath + saveName + ".savegame";
		Stream stream = null;
		try
		{
			if(!File.Exists(path) )
			{
				path = savegamePath + saveName + ".backup.savegame";
				if(!File.Exists(path) )
				{
					path = savegamePath + saveName + ".campaign";
                    if (!File.Exists(path))
                    {
                        return null;
                    }
				}
			}
			
			stream	=	File.Open(path, FileMode.Open, FileAccess.Read);
			BinaryFormatter b	= new BinaryFormatter();
			b.Binder = new VersionDeserializationBinder(); 
			sg	=	(TorletraProfileSavegame)b.Deserialize(stream);
			stream.Close();
			sg.name = saveName;
		} 
		catch (Exception e)
		{
			if(stream != null)
				stream.Close();
			
			// The file that failed is renamed with a .corrupted suffix, replacing any earlier one.
			// If the failing file was the backup itself, backupPath no longer exists after that
			// rename, so the method returns null instead of looping. If both the main file and the
			// backup fail, the backup is moved over the main path, fails again, and its .corrupted
			// copy replaces the first one.
			if(File.Exists(path + ".corrupted"))
				File.Delete(path + ".corrupted");
			File.Move(path, path + ".corrupted");
			Debug.LogError("Error loading savegame");
			Debug.LogException(e);
			
			string backupPath = savegamePath + saveName + ".backup.savegame";
			
			if(File.Exists(backupPath) )
			{
				//Try to revert to backup
				TorletraProfileSavegame.revertToSaveBackup(saveName);
				return deserialize(saveName);
			}
			
			return null;
		}
		return sg;
	}

#region		:: SAVE & LOAD ::
	public static void scheduleSave()
	{
		// Only raises the flag; no file is written here.
		SavegameUtility.saveAtFrameEnd = true;
	}

	/// <summary>
	/// Replaces the old backup with the current save. File.Move throws if no main save exists yet.
	/// </summary>
	private static void createSaveBackup(string saveName)
	{
		string path = savegamePath + saveName + ".savegame";
		string pathBackup = savegamePath + saveName + ".backup.savegame";
		
		if(File.Exists(pathBackup))
			File.Delete(pathBackup);
		File.Move(path, pathBackup);
	}
	
	private static void revertToSaveBackup(string saveName)
	{
		string path = savegamePath + saveName + ".savegame";
		string pathBackup = savegamePath + saveName + ".backup.savegame";
		if(File.Exists(path))
			File.Delete(path);
		File.Move(pathBackup, path);
	}
	
	public static void saveAll(bool createBackup = false)
	{
		// The backup is taken before FileMode.Create truncates the main file, so the previous save
		// survives a failed write.
		if(createBackup)
			createSaveBackup(savegame.name);
		
		string path = savegamePath + savegame.name + ".savegame";
		Stream stream = File.Open(path, FileMode.Create);
		BinaryFormatter b = new BinaryFormatter();
		b.Binder = new VersionDeserializationBinder(); 
		b.Serialize(stream, savegame);

		//Remove any existing old campaign savegame
		string oldSavePath = savegamePath + savegame.name + ".campaign";
		if(File.Exists(oldSavePath))
			File.Delete(oldSavePath);

		stream.Close();
	}
#endregion

#region		:: SKILL TREE ::

	public static BeliefTree[] getSavedBeliefTrees() {
	
		return savegame.savedBeliefTrees;
	}
	
	public static bool[] getBeliefUnlockStatuses() {
		return savegame.beliefUnlockStatuses;
	}
	
	/// <summary>
	/// treeNumber must be a valid index into both the status array and savedBeliefTrees. The tree
	/// state is kept in step with the flag.
	/// </summary>
	public static void setBeliefUnlockStatus(bool status, int treeNumber) {
		savegame.beliefUnlockStatuses[treeNumber] = status;
			
		if(status == true)
			savegame.savedBeliefTrees[treeNumber].currentTreeState = BeliefTreeState.Known;
		else if(status == false)
			savegame.savedBeliefTrees[treeNumber].currentTreeState = BeliefTreeState.Unknown;
		scheduleSave();
	}

	/// <summary>
	/// Perks are removed before the trees are rebuilt and reapplied afterwards, so players end up
	/// with perks that match the fresh trees. All earned points return to unspent. A null
	/// treesUnlockStatuses means the current unlock flags are used.
	/// </summary>
	public static void resetBeliefsAndPoints(bool saveProfile = true, bool[] treesUnlockStatuses = null, bool managePlayerPerks = false)
	{
		
		if(managePlayerPerks)
		{
			foreach(var player in GamePlayManager.Self.playingPlayers)
			{
				var pc = player.playerController;
				pc.removeBeliefsPerks();
			}
			BeliefTreeManager.clearSavedBeliefPerks();
		}
		
		
		if(treesUnlockStatuses == null)
		{
			treesUnlockStatuses = savegame.beliefUnlockStatuses;
		}
		
		if(savegame == null )
		{
			return;
		}
		
		savegame.savedBeliefTrees = BeliefTreeManager.initBeliefs(treesUnlockStatuses);
		
		setUnspentDogPoints(getDogPointsFromLevel() + getDogPointsFromQuests() + getDogPointsFromFlasks(), false);
		
		if(saveProfile)
			scheduleSave();
		
		if(managePlayerPerks)
		{
			foreach(var player in GamePlayManager.Self.playingPlayers)
			{
				var pc = player.playerController;
				pc.applyBeliefsPerks();
			}
		}
	}

#endregion
	
#region	:: LEVEL SELECT ::
	
	/// <summary>
	/// Matching is exact, on the string as given.
	/// </summary>
	public static bool getLevelUnlocked(string levelId) { return savegame.unlockedLevels.Contains(levelId); }
	
	public static void unlockLevel(string levelId) 
	{ 
		if(!savegame.unlockedLevels.Contains(levelId))
			savegame.unlockedLevels.Add(levelId); 
		scheduleSave();
	}
#endregion

	
#region	:: OBJECTIVES ::
	/// <summary>
	/// The data accessors return "", 0, 0f or false for missing keys. A stored value that does not
	/// parse makes the Convert calls throw.
	/// </summary>
	public static void SetString(string id, string value)
	{
		savegame.data[id] = value;
		scheduleSave();
	}
	public static string GetString(string id)
	{
		if(savegame.data.ContainsKey(id))
			return savegame.data[id];
		return string.Empty;
	}
	public static void SetInt(string id, int value)
	{
		savegame.data[id] = value.ToString();
		scheduleSave();
	}
	public static int GetInt(string id)
	{
		if(savegame.data.ContainsKey(id))
			return Convert.ToInt32(savegame.data[id]);
		return 0;
	}
	
	public static void SetFloat(string id, float value)
	{
		savegame.data[id] = value.ToString();
		scheduleSave();
	}
	public static float GetFloat(string id)
	{
		if(savegame.data.ContainsKey(id))
			return (float)Convert.ToDouble(savegame.data[id]);
		return 0f;
	}
	public static void SetBool(string id, bool value)
	{
		savegame.data[id] = value.ToString();
		scheduleSave();
	}
	
	public static bool containsDataVariable(string id)
	{
		if(savegame.data.ContainsKey(id))
			return true;
		else 
			return false;
	}
	
	public static bool GetBool(string id)
	{
		if(savegame.data.ContainsKey(id))
			return Convert.ToBoolean(savegame.data[id]);
		return false;
	}

#endregion


#region	:: SHOP ::	
	
		/********** CHALLENGE SALAMI **********/
	public static int getProfileSalami() { return savegame.challengeMoneys; }
	/// <summary>
	/// Clamped to 0..999999999; no save is scheduled here.
	/// </summary>
	public static void setProfileSalami(int value) 
	{
		value				= Mathf.Clamp(value, 0, 999999999);
		savegame.challengeMoneys	= value;
	}
	/********** CHALLENGE SALAMI **********/
	
		/********** DOG COINS **********/
	public static int getDogCoins() {
		return savegame.dogCoins;
	}
	
	/// <summary>
	/// Clamping also floors removals. For example, removeDogCoins(250) with 100 coins leaves 0.
	/// </summary>
	public static void setDogCoins(int value) {
		value = Mathf.Clamp(value, 0, 999999999);
		savegame.dogCoins = value;	
	}
	
	public static void removeDogCoins(int value) {
		int currentCoins = TorletraProfileSavegame.getDogCoins();
		TorletraProfileSavegame.setDogCoins(currentCoins - value);
	}
	
	public static void addDogCoins(int value) {
		int currentCoins = TorletraProfileSavegame.getDogCoins();
		TorletraProfileSavegame.setDogCoins(currentCoins + value);
	}
		/********** DOG COINS **********/

		/********** CAMPAIGN POSITION **********/
	public static string getCampaignPosition() { return savegame.campaignPosition; }
	public static string getChallengePosition() { return savegame.challengePosition; }

	public static void setCampaignPosition(string position) { savegame.campaignPosition = position; }
	public static void setChallengePosition(string position) { savegame.challengePosition = position; }
		/********** CAMPAIGN POSITION **********/

		/********** PLAYERS CONFIGURATION **********/
	public static GameUnitEditorSavedata getSharedInventorySavedata()
	{
		return savegame.sharedInventory;
	}
	
	public static void saveSharedGameUnit(GameUnit sharedGameunit)
	{
		savegame.sharedInventory = new GameUnitEditorSavedata(sharedGameunit, true);
		scheduleSave();
	}
	
	/// <summary>
	/// Returns null for a character that has never been saved.
	/// </summary>
	public static GameUnitEditorSavedata getCampaignPlayersSavedata(string character)
	{
		if(!savegame.challengePlayers.ContainsKey(character)) 
			return null;
		return savegame.challengePlayers[character];
	}
	
	/// <summary>
	/// Entries are keyed by gameUnitID, and each call replaces the stored snapshot with a new one.
	/// </summary>
	public static void saveCampaignPlayer(GameUnit player)
	{
		if(!savegame.challengePlayers.ContainsKey(player.gameUnitID))
			savegame.challengePlayers.Add(player.gameUnitID, null);
		savegame.challengePlayers[player.gameUnitID] = new GameUnitEditorSavedata(player, true);
		scheduleSave();
	}
		/********** PLAYERS CONFIGURATION **********/
	
	public static void addPlayTime(float minutes)
	{
		// The sum goes through float and is clamped to 0..60039. For example, 60030 + 20 stores
		// 60039.
		savegame.playtime = Mathf.Clamp((float)savegame.playtime + minutes, 0, 60039f);
		scheduleSave();
	}
	public static int getPlayTime() { return Mathf.RoundToInt((float)savegame.playtime); }
	
		/********** MINIMAP OPACITY **********/
	public static float getMinimapOpacity() { return savegame.minimapOpacity; }
	
	/// <summary>
	/// For example, 0.6 becomes 60.
	/// </summary>
	public static int getMinimapOpacity100() { 
		float opacityInPercent = savegame.minimapOpacity * 100;
		int intoPercent = Mathf.RoundToInt(opacityInPercent);
		return intoPercent; 
	}
	
	public static void setMinimapOpacity(float value) { 
		savegame.minimapOpacity = value; 
		scheduleSave();
	}
	
	public static void riseMinimapOpacity() { 
		// The setter already schedules a save. The value moves in 0.1 steps and stops at 0 or 1.
		setMinimapOpacity( Mathf.Clamp(savegame.minimapOpacity + 0.1f, 0, 1) ); 
		scheduleSave();
	}
	
	public static void lowerMinimapOpacity() { 
		setMinimapOpacity( Mathf.Clamp(savegame.minimapOpacity - 0.1f, 0, 1) ); 
		scheduleSave();
	}
		/********** MINIMAP OPACITY **********/

	public static bool isSavegameLoaded() {
		return savegame != null && !savegame.name.IsNullOrEmpty();
	}
	
		/********** GAME DIFFICULTY **********/
	
	public static int getCurrentDifficultyIndex() { return savegame.gameDifficulty; }
	public static void setDifficulty(int value) 
	{
		// Difficulty stays in 0..3, so rising from 3 or lowering from 0 leaves it unchanged.
		savegame.gameDifficulty = Mathf.Clamp( value, 0, 3); 
		scheduleSave();
	}
	public static void riseDifficulty() { setDifficulty(savegame.gameDifficulty + 1); }
	public static void lowerDifficulty() { setDifficulty(savegame.gameDifficulty - 1); }
	
		/********** GAME DIFFICULTY **********/

	public static string getName() { return savegame.name; }
#endregion
	
#region	:: LEVELING ::
	
	public static int getExperiencePoints() { return savegame.experiencePoints; }
	
	/// <summary>
	/// The threshold grows linearly with level. For example, with base 100 and increment 50, level
	/// 3 needs 250.
	/// </summary>
	public static int pointsForNextLevel { get { return GameOptions.Self.expCurveBase + (GameOptions.Self.expCurveIncrement * savegame.experienceLevel); 	}
	}
	
	/// <summary>
	/// The gain is scaled by the loot modifier and then added. At the final max level experience is
	/// zeroed, and at the current max it is capped to one threshold. The loop levels up only while
	/// experience is strictly greater than the threshold, carrying the remainder. For example,
	/// threshold 250 with 240 + 100 gives 340, then 90 at level 4, whose threshold is recomputed.
	/// </summary>
	public static void addExperiencePoints(int value)
	{

		value = Mathf.RoundToInt(value * LootSystem.totalExperienceGainModifier);
		
		savegame.experiencePoints += value;
		
		if(savegame.experienceLevel >= GameOptions.Self.finalMaxDogLevels)
		{
			savegame.experiencePoints = 0;
		}
		
		if(savegame.experienceLevel >= GameOptions.Self.currentMaxDogLevels)
			savegame.experiencePoints = Mathf.Min(savegame.experiencePoints, pointsForNextLevel);
		
		bool raisedLevel = false;
		while(savegame.experiencePoints > pointsForNextLevel && savegame.experienceLevel < GameOptions.Self.currentMaxDogLevels)
		{
			raisedLevel = true;
			savegame.experiencePoints 		-= pointsForNextLevel;
			addExperienceLevel();
			scheduleSave();
		}
		
		
		if(GameGui.Self != null) {
			GameGui.Self.updateLevelingBar(savegame.experiencePoints, savegame.experienceLevel, pointsForNextLevel, raisedLevel);
		}
		
		temporaryTreeUnlockSystemCheck();
	}
	
	/// <summary>
	/// Tree 0 is always unlocked, and tree i for i from 1 to 5 unlocks at level 10i + 1; tree 6 is
	/// never unlocked here. Only trees still Unknown trigger the notification, so repeated calls
	/// announce each tree once. savedBeliefTrees must hold at least seven entries.
	/// </summary>
	private static void temporaryTreeUnlockSystemCheck()
	{
		bool[] tempUnlockTable = new bool[7];
		if(TorletraProfileSavegame.getExperienceLevel() >= 51)
		{
			tempUnlockTable[5] = true;
		}
		
		if(TorletraProfileSavegame.getExperienceLevel() >= 41)
		{
			tempUnlockTable[4] = true;
		}
		
		if(TorletraProfileSavegame.getExperienceLevel() >= 31)
		{
			tempUnlockTable[3] = true;
		}
		
		if(TorletraProfileSavegame.getExperienceLevel() >= 21)
		{
			tempUnlockTable[2] = true;
		}
		
		if(TorletraProfileSavegame.getExperienceLevel() >= 11)
		{
			tempUnlockTable[1] = true;
		}
		
		tempUnlockTable[0] = true;
		
		BeliefTree[] unlockedBeliefTrees = TorletraProfileSavegame.getSavedBeliefTrees();
		for(int i=0;i<tempUnlockTable.Length;i++)
		{
			if(unlockedBeliefTrees[i].currentTreeState == BeliefTreeState.Unknown && tempUnlockTable[i])
			{
				GameOptions.Self.storyAchievementGui.spawn(CatalogManager.Self["NEW_TREE_UNLOCKED"], null);
				TorletraProfileSavegame.setBeliefUnlockStatus(tempUnlockTable[i], i);
			}
		}
	}
	
	/// <summary>
	/// The only experience accessor that tolerates a missing profile, returning 0.
	/// </summary>
	public static int getExperienceLevel() { 
		if(savegame == null)
			return 0;
		else
			return savegame.experienceLevel; 
	}
	
	public static void resetExperience()
	{
		// Beliefs are reset first, while the old level still determines the refunded points. Perks
		// are handled only when a ChallengeGameplay exists. The fields below then overwrite those
		// values, and unspent points become 2.
		resetBeliefsAndPoints(false, null, ChallengeGameplay.Self != null);
	
		savegame.experiencePoints = 0;
		savegame.experienceLevel = 1;
		
		savegame.dogPointsFromQuests = 0;
		savegame.dogPointsFromFlasks = 0;
		savegame.unspentDogPoints = 2;
		
		if(GameGui.Self != null) {
			GameGui.Self.updateLevelingBar(savegame.experiencePoints, savegame.experienceLevel, pointsForNextLevel, false);
		}
		scheduleSave();
	}
	
	public static void addExperienceLevel(){
		// Level is capped at the current max, yet unspent points still rise by dogPointsPerLevel
		// on every call.
		savegame.experienceLevel = Mathf.Clamp(savegame.experienceLevel + 1, 1, GameOptions.Self.currentMaxDogLevels);
		AnalyticsHelper.LevelUp(getExperienceLevel(), getPlayTime());
		savegame.unspentDogPoints += GameOptions.Self.dogPointsPerLevel;
	}
	
	public static void setUnspentDogPoints(int value, bool saveProfile = true){
		savegame.unspentDogPoints = value;
		
		if(saveProfile)
			scheduleSave();
	}
	
	public static int getUnspentDogPoints(){
		return savegame.unspentDogPoints;
	}
	
	public static int getDogPointsFromLevel() {
		return savegame.experienceLevel * GameOptions.Self.dogPointsPerLevel;
	}
	
	public static int getDogPointsFromQuests() {
		return savegame.dogPointsFromQuests;
	}
	
	public static void addDogPointsFromQuests(int value) {
		int prevDogPointsFromQuests = savegame.dogPointsFromQuests;
		
		// Only the amount actually gained after clamping goes to unspent. For example, with max 10
		// and 9 stored, adding 3 stores 10 and adds 1; a negative value removes points the same
		// way.
		savegame.dogPointsFromQuests = Mathf.Clamp(savegame.dogPointsFromQuests + value, 0, GameOptions.Self.maxDogPointsFromQuests );
		savegame.unspentDogPoints += (savegame.dogPointsFromQuests - prevDogPointsFromQuests);
		
		scheduleSave();
	}
	
	public static int getDogPointsFromFlasks() {
		return savegame.dogPointsFromFlasks;
	}
	
	public static void addDogPointsFromFlasks(int value) {
		int prevDogPointsFromFlasks = savegame.dogPointsFromFlasks;
		
		savegame.dogPointsFromFlasks = Mathf.Clamp(savegame.dogPointsFromFlasks + value, 0, GameOptions.Self.maxDogPointsFromFlasks );
		savegame.unspentDogPoints += (savegame.dogPointsFromFlasks - prevDogPointsFromFlasks);
		
		scheduleSave();
	}

	public static int getCurrentTierFromLevel() {
		// Ceiling division maps levels to tiers. With 10 levels per tier, level 10 gives 19/10 = 1
		// and level 11 gives 2.
		return (savegame.experienceLevel + (GameOptions.Self.dogLevelsPerTier - 1)) / GameOptions.Self.dogLevelsPerTier;
	}

#endregion

#region	:: GLOBAL VARIABLES ::
	public static void setGlobalVariables(byte[] globalData) {
		savegame.globalVariables = globalData;
		scheduleSave();
	}
#endregion

#region	:: CHARACTERS ::
	public static bool hasCharacterBeenUnlocked(string characterName) {
		// The flag lives in the generic data store under "UnlockedChar" plus the name, so the
		// setter below schedules a save through SetBool.
		return GetBool("UnlockedChar" + characterName);
	}

	public static void setCharacterBeenUnlocked(string characterName) {
		SetBool("UnlockedChar" + characterName, true);
	}
#endregion
 
} 
