using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// A client connected to the server, as the server sees it: it listens to the server's scene and sends
// each change to the client, which replays it on its own scene as the message arrives (parseMessage).
// A client joining gets the scene as it stands. Objects are known on both sides by the number the
// server gives them.
public class NetworkGameClient : ISceneManagerListener {
	// server side: the numbers of the scene's objects, shared by every client and kept for good (a pooled object
	// that comes back keeps its number); client side: the objects the server's numbers stand for
	private static Dictionary<SceneObject, int> serverIds = new Dictionary<SceneObject, int>();
	private static int nextServerId = 1;
	private static Dictionary<int, SceneObject> clientObjects = new Dictionary<int, SceneObject>();

	private NetworkConnection connection;

	public int id {
		get {
			return connection.connectionId;
		}
	}

	public NetworkGameClient(NetworkConnection _connection) {
		connection = _connection;
		foreach(GameUnit gu in SceneManager.Self.gameUnits) {
			addGameUnit(gu);
		}
		foreach(GamePrefab gp in SceneManager.Self.gamePrefabs) {
			addGamePrefab(gp);
		}
		foreach(KeyValuePair<SceneObject, SceneManager.ParentDescriptor> p in SceneManager.Self.gameObjectsParents) {
			if(p.Value.parentType == SceneObjectType.GamePrefab) {
				parentTo(p.Key, p.Value.gamePrefab);
			}
			else {
				parentTo(p.Key, p.Value.gameUnit);
			}
		}
		sceneComplete();
	}

	private static int serverId(SceneObject obj) {
		if(obj == null) {
			return 0;
		}
		int i;
		if(!serverIds.TryGetValue(obj, out i)) {
			i = nextServerId++;
			serverIds.Add(obj, i);
		}
		return i;
	}

	private static SceneObject clientObject(int i) {
		SceneObject obj;
		clientObjects.TryGetValue(i, out obj);
		return obj;
	}

	private void send(NetworkGame.Message msg) {
		NetworkGame.Self.sendMessage(connection, msg);
	}

	public void addGamePrefab(GamePrefab gamePrefab) {
		send(new AddGamePrefabMessage(serverId(gamePrefab), new GamePrefabEditorSavedata(gamePrefab)));
	}

	public void removeGamePrefab(GamePrefab gamePrefab) {
		send(new RemoveGamePrefabMessage(serverId(gamePrefab)));
	}

	public void addGameUnit(GameUnit gameUnit) {
		send(new AddGameUnitMessage(serverId(gameUnit.connector), new GameUnitEditorSavedata(gameUnit)));
	}

	public void removeGameUnit(GameUnit gameUnit) {
		send(new RemoveGameUnitMessage(serverId(gameUnit.connector)));
	}

	public void parentTo(SceneObject obj, GamePrefab parent) {
		send(new ParentToMessage(serverId(obj), serverId(parent)));
	}

	public void parentTo(SceneObject obj, GameUnit parent) {
		send(new ParentToMessage(serverId(obj), serverId(parent.connector)));
	}

	public void unparent(SceneObject obj) {
		send(new UnparentMessage(serverId(obj)));
	}

	public void sceneComplete() {
		send(new SceneCompleteMessage());
	}

	// a message about one object of the scene, by its number
	[Serializable]
	public abstract class ObjectMessage : NetworkGame.Message {
		public int objectId;
		protected ObjectMessage(int _objectId) {
			objectId = _objectId;
		}
	}

	[Serializable]
	public class AddGamePrefabMessage : ObjectMessage {
		public GamePrefabEditorSavedata savedata;
		public AddGamePrefabMessage(int _objectId, GamePrefabEditorSavedata _savedata) : base(_objectId) {
			savedata = _savedata;
		}
		public override void parseMessage() {
			clientObjects[objectId] = savedata.instantiate(false, null);
		}
	}

	[Serializable]
	public class AddGameUnitMessage : ObjectMessage {
		public GameUnitEditorSavedata savedata;
		public AddGameUnitMessage(int _objectId, GameUnitEditorSavedata _savedata) : base(_objectId) {
			savedata = _savedata;
		}
		public override void parseMessage() {
			GameUnit gu = savedata.instantiate(false, null, null);
			if(gu != null) {
				clientObjects[objectId] = gu.connector;
			}
		}
	}

	[Serializable]
	public class RemoveGamePrefabMessage : ObjectMessage {
		public RemoveGamePrefabMessage(int _objectId) : base(_objectId) {
		}
		public override void parseMessage() {
			SceneManager.Self.RemoveGamePrefab(clientObject(objectId) as GamePrefab);
			clientObjects.Remove(objectId);
		}
	}

	[Serializable]
	public class RemoveGameUnitMessage : ObjectMessage {
		public RemoveGameUnitMessage(int _objectId) : base(_objectId) {
		}
		public override void parseMessage() {
			GameUnitConnector connector = clientObject(objectId) as GameUnitConnector;
			if(connector != null) {
				SceneManager.Self.RemoveGameUnit(connector.gameUnit);
			}
			clientObjects.Remove(objectId);
		}
	}

	[Serializable]
	public class ParentToMessage : ObjectMessage {
		public int parentId;
		public ParentToMessage(int _objectId, int _parentId) : base(_objectId) {
			parentId = _parentId;
		}
		public override void parseMessage() {
			SceneObject parent = clientObject(parentId);
			if(parent != null) {
				SceneManager.Self.ParentTo(clientObject(objectId), parent.gameObject);
			}
		}
	}

	[Serializable]
	public class UnparentMessage : ObjectMessage {
		public UnparentMessage(int _objectId) : base(_objectId) {
		}
		public override void parseMessage() {
			SceneManager.Self.unparentObject(clientObject(objectId));
		}
	}

	// the server's scene is all there: the client's units start thinking, as after a load
	[Serializable]
	public class SceneCompleteMessage : NetworkGame.Message {
		public override void parseMessage() {
			SceneManager.Self.resumeLogic();
		}
	}
}
