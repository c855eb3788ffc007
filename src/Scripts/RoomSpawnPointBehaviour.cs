/*
 * Base behaviour for room spawn points, tracking the units a point creates and reacting when they
 * are all gone. In the editor, `Update` only registers the point with the room editor. In play,
 * after `spawn` sets `spawned`, `Update` waits for the unit list to empty, then fires the logic
 * engine's onDefeat callback and destroys the point. Subclasses add units through
 * `addGameUnitToCount`, which removes each one from the list when its connector reports removal.
 * The enable and disable events forward messages to every unit still connected.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class RoomSpawnPointBehaviour : MonoBehaviour
{
    protected List<GameUnit> allSpawnedGameUnits = new List<GameUnit>();
    protected LEBCallMethod.MessageCallback defeatCallback = null;
    protected bool spawned = false;
    GameUnitConnector con;

    bool addedToRoomList = false;

    public abstract bool isPack();
    public abstract void OnSaveScene(SavedataProperties properties);
    public abstract void OnLoadScene(SavedataProperties properties);
    public abstract void OnEditorGUI();

    /// <summary>
    /// Stores the callback that `Update` invokes once all spawned units are removed.
    /// </summary>
    [LogicEngineMethod(typeof(void), new string[] { "onDefeat" })]
    public void defeatEvent(LEBCallMethod.MessageCallback _defeatCallback)
    {
        defeatCallback = _defeatCallback;
    }

    [LogicEngineMethod(typeof(void), new string[] {  })]
    public void disableEvent(LEBCallMethod.MessageCallback callback)
    {
        // Each still-connected unit gets a DISABLED message through the dispatcher, and this
        // object gets "DisabledByLE" once per such unit.
        for (int i = 0; i < allSpawnedGameUnits.Count; i++)
        {
            if (allSpawnedGameUnits[i].connector != null)
            {
                this.SendMessage("DisabledByLE", null, SendMessageOptions.DontRequireReceiver);
                MessageDispatcher.Self.sendMessage(-1, allSpawnedGameUnits[i].getID(), "DISABLED", string.Empty);
            }
        }
    }

    [LogicEngineMethod(typeof(void), new string[] {  })]
    public void enableEvent(LEBCallMethod.MessageCallback callback)
    {
        // Mirrors `disableEvent` with "EnabledByLE" and ENABLED.
        for (int i = 0; i < allSpawnedGameUnits.Count; i++)
        {
            if (allSpawnedGameUnits[i].connector != null)
            {
                this.SendMessage("EnabledByLE", null, SendMessageOptions.DontRequireReceiver);
                MessageDispatcher.Self.sendMessage(-1, allSpawnedGameUnits[i].getID(), "ENABLED", string.Empty);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (EditorGui.Self)
        {
            // Registers with the room editor once, as soon as it exists. `OnDestroy` removes the
            // entry.
            if (!addedToRoomList)
            {
                if (RoomEditorBehaviour.Self != null)
                {
                    RoomEditorBehaviour.Self.spawnPoints.Add(this);
                    addedToRoomList = true;
                }
            }
            return;
        }
        if (!spawned)
        {
            return;
        }
        // Without a `GameUnitConnector` on this object, the point destroys itself without firing
        // the callback.
        con = GetComponent<GameUnitConnector>();
        if (con == null)
        {
            Destroy(gameObject);
            return;
        }
        // An empty list after spawning counts as defeat, including a spawn that created no units,
        // which fires on the first checked frame.
        if (allSpawnedGameUnits.Count != 0)
        {
            return;
        }
        if (defeatCallback != null)
        {
            defeatCallback("onDefeat", null);
        }
        Destroy(gameObject);
    }

    protected void addGameUnitToCount(GameUnit gu)
    {
        allSpawnedGameUnits.Add(gu);
        // The list entry goes away when the unit's connector raises `onRemoved`.
        gu.connector.onRemoved += delegate ()
        {
            allSpawnedGameUnits.Remove(gu);
        };
    }

    void OnSceneLoaded()
    {
        if (RoomEditorBehaviour.Self == null && EditorGui.Self == null)
        {
            if (LevelGeneratorBehaviour.Self != null)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                TileMap3dManager.Self.onLoadComplete += spawn;
            }
        }
    }

    virtual protected void spawn()
    {
        spawned = true;
    }

    private void OnDestroy()
    {
        if (RoomEditorBehaviour.Self != null)
        {
            RoomEditorBehaviour.Self.spawnPoints.Remove(this);
        }
    }
}
