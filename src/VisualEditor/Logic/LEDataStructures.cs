/*
 * Holds a logic graph's saved data and its running state: named graph elements, their editor draw
 * info, exposed properties, a variable store and a deferred action queue. Callers schedule
 * activations, deactivations and messages, and processQueue applies them later in a batch, then
 * applies activations queued by name, then recurses into sub-graphs. Graphs are saved and loaded
 * with BinaryFormatter as .logic files under the streaming assets AI folder. Loading rebuilds the
 * runtime collections through initData. pause blocks message scheduling and queue processing, and
 * resume runs init on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
[Serializable]
public class LEElementDrawInfo
{
	public int windowID=0;
	public SRect positionAndSize = new SRect();
}


#region LEActionQueue
/// <summary>
/// Each factory fills only the fields its actionType needs; for example, Message items leave
/// targetState null.
/// </summary>
public class LEActionQueueItem
{
	public LEActionQueueType actionType;
	public LEGraphElement targetState;
	public MDMessage messageToDispatch;
	public object param;

	public static LEActionQueueItem activate(LEGraphElement target, object param)
	{
		LEActionQueueItem n = new LEActionQueueItem ();
		n.actionType = LEActionQueueType.Activate;
		n.targetState = target;
		n.param = param;
		return n;
	}

	public static LEActionQueueItem deactivate(LEGraphElement target)
	{
		return new LEActionQueueItem{actionType=LEActionQueueType.Deactivate, targetState=target};
	}

	public static LEActionQueueItem message(MDMessage _message)
	{
		return new LEActionQueueItem{actionType=LEActionQueueType.Message, messageToDispatch=_message};
	}
}
#endregion

#region LOGICENGINEGRAPH

/// <summary>
/// Only the fields without NonSerialized are written. After deserialization the others are null or
/// default until initData runs.
/// </summary>
[Serializable]
public class LogicEngineGraph
{

	public Dictionary<string, LEGraphElement> graphElements;
	public Dictionary<string,LEElementDrawInfo> elementDrawInfo;
	public List<LEBProperty> exposedProperties;
	[NonSerialized]
	public Dictionary<string,LEGraphElement> activeElements;
	[NonSerialized]
	public List<LEActionQueueItem> actionQueue;
	/// <summary>
	/// Holds element names, not references; processQueue looks them up in graphElements and skips
	/// unknown names.
	/// </summary>
	[NonSerialized]
	public List<string> activationQueue;
	[NonSerialized]
	public LogicEngine myEngine;
	[NonSerialized]
	public GameObject myPrefab;
	[NonSerialized]
	public Dictionary<string, object> store;





	[NonSerialized]
	bool pauseLogic=false;



	/// <summary>
	/// elementDrawInfo and exposedProperties are not created here; init creates them when they are
	/// null.
	/// </summary>
	public LogicEngineGraph() {

		graphElements = new Dictionary<string, LEGraphElement> ();
	
		initData ();

	}

	/// <summary>
	/// Returns the highest windowID, or 0 when there is no draw info. For ids 3 and 7 it returns 7;
	/// because x starts at 0, negative ids also give 0.
	/// </summary>
	public int getMaxDrawStateID()
	{
		if (elementDrawInfo == null) {
			return 0;
		}
		
		int x = 0;
		
		foreach(KeyValuePair<string,LEElementDrawInfo> e in elementDrawInfo)
		{
			
			x = Mathf.Max(x, e.Value.windowID);
		}

		return x;
	}

	public void setVariable(string name, System.Object val)
	{
		store [name] = val;
	}

	/// <summary>
	/// Returns null both for a missing name and for a name stored with a null value.
	/// </summary>
	public System.Object getVariable(string name)
	{
		if(!store.ContainsKey(name))
		{
			return null;
		}
		return store [name];
	}

	private void initData()
	{
		store = new Dictionary<string, object> ();
		activeElements = new Dictionary<string, LEGraphElement> ();
		actionQueue = new List<LEActionQueueItem> ();
		activationQueue = new List<string> ();

	}

	/// <summary>
	/// Clears _init so that the next resume call runs init on the loaded graph.
	/// </summary>
	[System.Runtime.Serialization.OnDeserializedAttribute]
	void onDeserialized(StreamingContext sc)
	{
		_init = false;
	}

	[NonSerialized]
	bool _init = false;

	/// <summary>
	/// Creates any missing collections before calling init on each element.
	/// </summary>
	public void init()
	{
		_init = true;

		if (elementDrawInfo == null)
			elementDrawInfo = new Dictionary<string, LEElementDrawInfo> ();
		if (exposedProperties == null)
			exposedProperties = new List<LEBProperty> ();

		initSubGraphs ();

		foreach (LEGraphElement element in graphElements.Values) {
			element.init ();
		}

	}

	public void initSubGraphs()
	{

	}

	/// <summary>
	/// Resets each element, then empties the queues and the active set; the variable store is left
	/// as it is.
	/// </summary>
	public void reset()
	{
		foreach (KeyValuePair<string,LEGraphElement> item in graphElements) {
			item.Value.reset ();		
	}

		actionQueue.Clear ();
		activeElements.Clear ();
		activationQueue.Clear ();

	}



	public void pause()
	{
		pauseLogic = true;
	}

	public void resume()
	{
		pauseLogic = false;
		if(!_init)
		{
			init ();
				
		}
		foreach(string s in graphElements.Keys)
		{
			// The check needs an exact type match, so a type derived from LESubGraph is not
			// resumed here.
			if(graphElements[s].GetType ()==typeof(LESubGraph))
			{
				((LESubGraph)graphElements[s]).resume();
			}
		}
	}

	public void scheduleActivation(LEGraphElement target, System.Object param=null)
	{
		actionQueue.Add (LEActionQueueItem.activate (target, param));
	}

	public void scheduleActivation(string target)
	{
		activationQueue.Add (target);
	}

	/// <summary>
	/// Messages scheduled while paused are dropped, but activations and deactivations are still
	/// queued.
	/// </summary>
	public void scheduleMessage(MDMessage message)
	{
		if(pauseLogic)
		{
			return;
		}

		actionQueue.Add (LEActionQueueItem.message (message));
	}

	public void scheduleDeactivation(LEGraphElement target)
	{
		actionQueue.Add (LEActionQueueItem.deactivate (target));
	}


	public void processQueue()
	{
		if(pauseLogic)
		{
			return;
		}

		// Works on a copy and clears the queue first, so actions scheduled by handlers during this
		// pass wait for the next call.
		List<LEActionQueueItem> actionsToProcess = new List<LEActionQueueItem> ();

		foreach (LEActionQueueItem action in actionQueue) {
			actionsToProcess.Add (action);
		}

		actionQueue.Clear ();

		foreach (LEActionQueueItem action in actionsToProcess) {
			switch(action.actionType)
			{
			case LEActionQueueType.Activate:
				// The element is registered and given its param before _onActivate runs, so the
				// hook sees itself active with its param.
				activeElements[action.targetState.name]	 = action.targetState;
				action.targetState.activeParam=action.param;
				action.targetState._onActivate();
				break;

			case LEActionQueueType.Deactivate:
				activeElements.Remove(action.targetState.name);
				// activeParam is cleared only after _onDeactivate, so the hook can still read it.
				action.targetState._onDeactivate();
				action.targetState.activeParam=null;
				break;

			case LEActionQueueType.Message:

				// A message reaches every element active at this point, including elements
				// activated earlier in the same batch.
				foreach(KeyValuePair<string, LEGraphElement> item in activeElements)
				{
					item.Value._onMessageReceived(action.messageToDispatch);
				}
				break;

			default:
				Debug.Log("oh oh!"); 
				break;
			}
		}

		// Activations by name run after the queued actions and do not set activeParam.
		foreach (string elementName in activationQueue) {
			if (graphElements.ContainsKey (elementName)) {
				activeElements [elementName] = graphElements [elementName];
				activeElements [elementName]._onActivate();
			}
		}
		activationQueue.Clear ();


		// Sub-graphs process their own queues after this graph has finished its own.
		foreach (string key in graphElements.Keys) {
			if(graphElements[key].GetType()==typeof(LESubGraph))
				{
					((LESubGraph)graphElements[key]).processQueue();
				}
		}

	}

	#region Graph manipulation

	/// <summary>
	/// Returns true when the name is free to use.
	/// </summary>
	public bool checkSGName(string name)
	{



		return !(graphElements.ContainsKey(name));
		
	}

	/// <summary>
	/// A property already exposed is ignored; otherwise it is renamed when a name other than the
	/// default is passed.
	/// </summary>
	public void exposeProperty(LEBProperty prop, string name="")
	{

		if(exposedProperties.Contains(prop))
		{
			return;
		}
		if(name!=string.Empty)
		{
			prop.name=name;
		}
		exposedProperties.Add(prop);
	}

	public void hideProperty(LEBProperty prop)
	{
		if(!exposedProperties.Contains(prop))
		{
			return;
		}

		exposedProperties.Remove(prop);
	}

	public bool isPropertyExposed(LEBProperty prop)
	{
		return exposedProperties.Contains(prop);
	}

	/// <summary>
	/// Rejects a duplicate name with false and links the element back to this graph.
	/// </summary>
	public bool addGraphElement(LEGraphElement sta)
	{

		if(!checkSGName(sta.name))
		{

			return false;
		}
		graphElements[sta.name]=sta;
		sta.parentGraph = this;

		return true;
		
	}

	/// <summary>
	/// Calls unload before the element is dropped from draw info, the active set and the element
	/// map.
	/// </summary>
	public void removeGraphElement(LEGraphElement sta)
	{
		sta.unload ();
		elementDrawInfo.Remove (sta.name);
		activeElements.Remove (sta.name);
		graphElements.Remove(sta.name);
		
	}
	
	/// <summary>
	/// Keeping the current name is allowed. For example, renaming Idle to Walk returns false when
	/// Walk already exists; otherwise the element, its draw info and its active entry all move to
	/// the new key.
	/// </summary>
	public bool renameState(LEGraphElement sta, string newName)
	{

		if(!graphElements.ContainsKey(sta.name))
		{
			return false;
		}
		string oldName = sta.name;
		if(newName!=oldName && !checkSGName(newName))
		{
			return false;
		}
		graphElements.Remove (sta.name);
		
		sta.name=newName;
		graphElements[sta.name]=sta;
		if(elementDrawInfo!=null && elementDrawInfo.ContainsKey(oldName))
		{
			LEElementDrawInfo di = elementDrawInfo[oldName];
			elementDrawInfo.Remove(oldName);
			elementDrawInfo[newName]=di;
		}
		if(activeElements!=null && activeElements.ContainsKey(oldName))
		{
			activeElements.Remove(oldName);
			activeElements[newName]=sta;
		}
		return true;
	}
	#endregion

	#region Serialization/Deserialization
	
	public bool serializeToString()
	{
		
		return true;
	}

	/// <summary>
	/// Returns null when the name is missing or the element is not an LEState.
	/// </summary>
	public LEState findStateByName(string name)
	{
		if(!graphElements.ContainsKey(name))
		{
			return null;
		}

		return graphElements [name] as LEState;
	}

	[NonSerialized]
	public string filename;
	/// <summary>
	/// For example, "enemy" becomes streamingAssetsPath/aiPath/enemy.logic; names that already have
	/// the suffix or prefix are left as they are.
	/// </summary>
	public static void saveToFile(string filename, LogicEngineGraph graph)
	{


		
		
		if(!filename.EndsWith(".logic"))
		{
			filename+=".logic";
		}

		


		if(!filename.StartsWith(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath+"/"))
		{
			filename=Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath+"/"+filename;
		}

	


		// FileMode.Create overwrites an existing file.
		FileStream fs = new FileStream(filename, FileMode.Create);
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.Serialize(fs, graph);
		fs.Close();


	}
	
	public static LogicEngineGraph loadFromFile(string _filename, LogicEngine targetEngine=null)
	{

		
		LogicEngineGraph toReturn;
		FileStream fs;
		
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.Binder = new VersionDeserializationBinder();


		if(!_filename.EndsWith(".logic"))
		{
			_filename+=".logic";
		}

		
		if(!_filename.StartsWith(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath+"/"))
		{
		
			_filename=Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath+"/"+_filename;
		}

		// Keeps the name relative to the AI folder; this is the name stored in the graph's
		// filename.
		string gameFilename = _filename.Replace(Application.streamingAssetsPath + "/" + GameOptions.Self.aiPath+"/",string.Empty);
		try {

			// When the exact path is missing, files in the same folder are compared by name
			// ignoring case, and the first match is used.
			if(!File.Exists(_filename))
			{
										
				DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(_filename));
				
				   foreach (var file in d.GetFiles("*.logic")) {
				     if(Path.GetFileName(gameFilename).ToLower()==file.Name.ToLower())
					{
					    	Debug.LogWarning("Errore di logica case sensitive, sto correggendo \"" + _filename + "\" con \""+file.FullName+"\""); 
				            _filename=file.FullName;
					    	break;
					}
				  }


			}
			
			fs = new FileStream(_filename, FileMode.Open, FileAccess.Read);
			toReturn = (LogicEngineGraph)formatter.Deserialize(fs);
			fs.Close();
			toReturn.filename=gameFilename;
		} catch(System.IO.FileNotFoundException e)
		{
			Debug.LogError("file not found: "+e.FileName);
			toReturn = new LogicEngineGraph();
			toReturn.filename=gameFilename;
		} catch(Exception e)
		{
			Debug.LogError("file format error: "+_filename+"\n"+e.ToString());
			Debug.LogException(e);
			toReturn = new LogicEngineGraph();
			toReturn.filename=gameFilename;
		}
		
		// Needed because deserialization leaves the NonSerialized collections null.
		toReturn.initData();
		// init runs here only outside play mode or when EditorGui exists; otherwise resume runs it
		// later.
		if(!Application.isPlaying || EditorGui.Self!=null)
		{
			toReturn.init ();
		}

			
		toReturn.myEngine = targetEngine;
		
		
		return toReturn;
	}
	#endregion
}
#endregion
