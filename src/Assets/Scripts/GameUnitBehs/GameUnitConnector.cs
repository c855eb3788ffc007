/*
 * Ties a scene object to its GameUnit. It runs the unit's AI logic graph, forwards engine messages
 * to extra receivers, and passes stat lookups and late updates through to the unit. _loadAI runs
 * from loadAI and again on every Update, so setting restartAi directly also triggers a reload. A
 * reloaded graph starts paused whenever the remembered paused flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUnitConnector : LogicEngine {

	public GameUnit gameUnit;

    /// <summary>
    /// True only when the Action group's Stackable stat is exactly 1; values such as 0 or 2 mean
    /// not stackable.
    /// </summary>
    public bool stackable { get { return this["Action"]["Stackable"].asFloat == 1; } }

    public delegate void OnRemoved();

    public event OnRemoved onRemoved;

	public string aiFileName;
	public bool restartAi;
    private bool restartAiPaused;

    public List<IMessageReceiver> messageReceivers = new List<IMessageReceiver>();

    void Start () {
        // Gives each child collider helper a back reference to this connector.
        Collidatore[] cols = GetComponentsInChildren<Collidatore>();
        foreach(Collidatore col in cols)
          col.connector = this;
	}

    public override void onMessageReceived(MDMessage message) {
        base.onMessageReceived(message);
        // The base engine handles the message first; null entries are skipped, not removed.
        foreach (IMessageReceiver receiver in messageReceivers) {
            if(receiver != null)
                receiver.onMessageReceived(message);
        }
    }

    void OnDestroy() {
        if (onRemoved != null) onRemoved();
        gameUnit.rpgUnit.OnDestroy();
    }

    public void loadAI(string _aiFileName, bool paused=false) {
        aiFileName = _aiFileName;
        restartAi = true;
        restartAiPaused = paused;
        _loadAI();
    }

	public bool checkStat(string groupID, string ID) {
		return gameUnit.checkStat(groupID, ID);
	}

	public bool checkStatGroup(string groupID) {
		return gameUnit.checkStatGroup(groupID);
	}

    public void _loadAI() {
        // Clearing the flag before rebuilding the engine makes each request load once.
        if (!restartAi) return;        
        restartAi = false;
        initEngine(aiFileName);
        startEngine("InitState");
        if (restartAiPaused)
            logicGraph.pause();
    }

    public void resumeAi() {
        restartAiPaused = false;
        if(logicGraph != null) logicGraph.resume();
    }

    public void pauseAi() {
        // Recording the flag makes a later reload start paused too.
        restartAiPaused = true;
        if (logicGraph != null) logicGraph.pause();
    }

	void Update () {
		_loadAI();
		updateAI();
	}

    

    void LateUpdate() {
        if(gameUnit != null) gameUnit.lateUpdate();
    }

	public StatGroup this[string key] {
		get { return gameUnit[key]; }
	}

    void OnTriggerEnterEx(Collider other) {
        // Re-sends the relayed trigger under Unity's standard name to every component on this
        // object.
        SendMessage("OnTriggerEnter", other);
    }
    void OnTriggerExitEx(Collider other) {
        SendMessage("OnTriggerExit", other);
    }

}
