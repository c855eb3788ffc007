/*
 * Owns a logic graph that initEngine loads from file; startEngine queues an initial state,
 * incoming messages are queued, and Update advances the queue every frame.
 */
using UnityEngine;


using System.Runtime.Serialization.Formatters.Binary;

public class LogicEngine : SceneObject {
	public LogicEngineGraph logicGraph;
	public void initEngine(string filename)
	{
		logicGraph = LogicEngineGraph.loadFromFile(filename, this);

	}

	/// <summary>
	/// False with no graph or no such state; otherwise the state is only queued and activates on
	/// the next processQueue.
	/// </summary>
	public bool startEngine(string startingState="InitState")
	{

		if(logicGraph==null)
		{
			Debug.LogError("engine is null");
			return false;
		}
		LEState s = logicGraph.findStateByName(startingState);

		if(s==null)
		{
			return false;
		}

		logicGraph.scheduleActivation(startingState);
		return true;

	}


	public virtual void onMessageReceived(MDMessage message)
	{
		if(logicGraph==null)
		{

			return;
		}
		logicGraph.scheduleMessage (message);
	}

	void Update()
	{
		updateAI ();
	}

	public void updateAI()
	{
		if(logicGraph==null)
		{
			return;
		}

		logicGraph.processQueue ();
	}
}
