/*
 * Splits outgoing messages into fixed-size chunks and reassembles them on the receiving side. A
 * Message subclass is turned into bytes with BinaryFormatter and cut into PartialMessage chunks of
 * at most 1024 bytes, which are queued. NetworkGameUpdater drains the queue each frame. Each chunk
 * carries a send id so the receiver can group chunks into one message. The receiver buffers chunks
 * per connection until the one marked endOfMessage arrives, then rebuilds the bytes, deserializes
 * them and calls parseMessage. startServer or connectToServer must run before sending, because the
 * type-to-id table is filled only in initMessageHandlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Reflection;
using System.IO;
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

public class NetworkGame : NetworkManager {
	public enum Mode {none, client, server};
	/// <summary>
	/// Fixed table of network message ids to payload types; initMessageHandlers inverts it into
	/// messageIds.
	/// </summary>
	private Dictionary<short, Type> messageTypes;
	private Dictionary<Type, short> messageIds;
	private Dictionary<Type, MethodInfo> messageMethodInfos;
	/// <summary>
	/// Tags every chunk of one message; wraps modulo 65534, so values run from 0 to 65533.
	/// </summary>
	private ushort nextSendId;
	private Queue<SendMessageStr> messageQeueue;
	private struct SendMessageStr {
		public NetworkConnection connection;
		public MessageBase msg;
		public short messageType;
		public SendMessageStr(NetworkConnection _connection, MessageBase _msg, short _messageType) {
			connection = _connection;
			msg = _msg;
			messageType = _messageType;
		}
	}
	/// <summary>
	/// One wire chunk that refers to a slice of a shared byte array. Serialize writes only the
	/// slice, and Deserialize leaves a fresh array starting at offset 0.
	/// </summary>
	public class PartialMessage : MessageBase {
		public static int maxBufferSize = 1024;
		public ushort sendId;
		public bool endOfMessage;
		public byte[] data;
		private int start;
		private int count;
		public PartialMessage() {}
		public PartialMessage(ushort _sendId, byte[] _data, int _start, int _count) {
			sendId = _sendId;
			data = _data;
			start = _start;
			// Clamps the chunk to the bytes left: a 2500-byte array at start 2048 with count 1024
			// gives count 452.
			count = Mathf.Min(data.Length - start, _count);
		}
		public override void Serialize(NetworkWriter writer) {
			writer.Write(sendId);
			writer.Write(endOfMessage);
			writer.Write(count);
			for(int i = start; i < start + count; i++) {
				writer.Write(data[i]);
			}
		}
		public override void Deserialize(NetworkReader reader) {
			start = 0;
			sendId = reader.ReadUInt16();
			endOfMessage = reader.ReadBoolean();
			count = reader.ReadInt32();
			data = reader.ReadBytes(count);
		}
	}
	[Serializable]
	public abstract class Message {
		/// <summary>
		/// The bytes carry the concrete subclass type, so the receiver needs no message id to pick
		/// the class.
		/// </summary>
		public static Message ReadFrom(byte[] data) {
			MemoryStream ms = new MemoryStream(data);
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new VersionDeserializationBinder();
			return (Message)bf.Deserialize (ms);
		}
		public byte[] toBytesArray() {
			MemoryStream ms = new MemoryStream ();
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new VersionDeserializationBinder();
			bf.Serialize (ms, this);
			return ms.ToArray ();
		}
		public abstract void parseMessage();
	}
	public NetworkGame() {
		messageTypes = new Dictionary<short, Type>() {
			{100, typeof(NetworkGameClient.AddGamePrefabMessage) },
			{101, typeof(NetworkGameClient.AddGameUnitMessage) },
			{102, typeof(NetworkGameClient.RemoveGamePrefabMessage) },
			{103, typeof(NetworkGameClient.RemoveGameUnitMessage) },
			{104, typeof(NetworkGameClient.ParentToMessage) },
			{105, typeof(NetworkGameClient.UnparentMessage) },
			{106, typeof(NetworkGameClient.SceneCompleteMessage) },
		};
		messageIds = new Dictionary<Type, short>();
		messageMethodInfos = new Dictionary<Type, MethodInfo>();
		messageQeueue = new Queue<SendMessageStr>();
		clients = new Dictionary<int, NetworkGameClient>();
	}
	private static NetworkGame _self = null;
	private short getMessageIdFromType(Type t) {
		return messageIds[t];
	}
	/// <summary>
	/// Example: 2500 bytes queue chunks at 0, 1024 and 2048, and only the last is flagged end,
	/// because 2048+1024 ≥ 2500. An empty array queues no chunks.
	/// </summary>
	public void sendMessage(NetworkConnection connection, NetworkGame.Message msg) {
		byte[] bytes  = msg.toBytesArray();
		int i = 0;
		for(; i < bytes.Length; i += NetworkGame.PartialMessage.maxBufferSize) {
			NetworkGame.PartialMessage pm = new NetworkGame.PartialMessage(nextSendId, bytes, i, NetworkGame.PartialMessage.maxBufferSize);
			if(i + NetworkGame.PartialMessage.maxBufferSize >= bytes.Length) {
				pm.endOfMessage = true;
			}
			// Throws if the message type is not in messageTypes or the handlers are not yet
			// initialised.
			messageQeueue.Enqueue(new SendMessageStr(connection, pm,  Self.getMessageIdFromType(msg.GetType())));
		}
		nextSendId = (ushort)((nextSendId + 1) % 65534);
	}
	public void updateMessageQeueue() {
		while(messageQeueue.Count > 0) {
			//Just make sure we aren't sending too fast
			SendMessageStr sm = messageQeueue.Peek();
			// Only the first out value is checked below; the others are required by the call
			// signature.
			int num = 0, maxNum = 0, unacked = 0, pendingbytes = 0;
			sm.connection.GetStatsOut(out num, out maxNum, out unacked, out pendingbytes);
			// Sends only while fewer than 16 messages are outgoing on this connection; the rest
			// wait for later frames.
			if(num < 16) {
				// Extra 100 bytes leave room for the message header around a full 1024-byte chunk.
				NetworkWriter writer = new NetworkWriter(new byte[PartialMessage.maxBufferSize + 100]);
				writer.SeekZero();
				writer.StartMessage(sm.messageType);
				sm.msg.Serialize(writer);
				writer.FinishMessage();
				byte[] output = writer.ToArray();
				bool sent = sm.connection.SendBytes(output, (int)writer.Position, 0);
				if(!sent) {
					// A failed send keeps the chunk at the head of the queue, so it is retried
					// next frame in the same order.
					break;
				}
				messageQeueue.Dequeue();
			}
			else {
				break;
			}
		}
	}

	public static NetworkGame Self {
		get {
			return _self;
		}
	}
	public static Mode mode {
		get {
			return _mode;
		}
	}
	private static Mode _mode = Mode.none;

	NetworkIdentity networkIdentity;
	Dictionary<int, NetworkGameClient> clients;

	/// <summary>
	/// Every registered id routes to onMessage, which always reads a PartialMessage. The id only
	/// tags the type on the sending side.
	/// </summary>
	void initMessageHandlers() {
		messageIds.Clear();
		messageMethodInfos.Clear();
		foreach(short i in messageTypes.Keys) {
			MethodInfo m = typeof(NetworkReader).GetMethod("ReadMessage");
			MethodInfo m2 = m.MakeGenericMethod(new Type[1]{messageTypes[i]});
			messageMethodInfos.Add(messageTypes[i], m2);
			// Depends on _mode already being set, which is why connectToServer assigns it first.
			if(mode == Mode.client) {
				client.RegisterHandler(i, onMessage);
			}
			else {
				NetworkServer.RegisterHandler(i, onMessage);
			}
			messageIds.Add(messageTypes[i], i);
		}
	}

	public static void create() {
		GameObject go = (GameObject)Instantiate(Resources.Load("NETWORK_GAME"));
		_self = go.GetComponent<NetworkGame>();
		_self.gameObject.AddComponent<NetworkGameUpdater>();
	}
	public bool startServer() {
		// Handlers are registered while _mode is still not client, so they go to NetworkServer.
		initMessageHandlers();
		bool ss = StartServer();
		if(!(ss)) {
			return false;
		}
		_mode = Mode.server;
		return true;
	}
	public bool connectToServer() {
		_mode = Mode.client;
		NetworkClient c = StartClient();
		initMessageHandlers();
		if(c == null) {
			return false;
		}
		return true;
	}

	public override void OnServerConnect(NetworkConnection conn) {
		NetworkGameClient gameClient = new NetworkGameClient(conn);
		// Each connection is also registered as a scene listener; OnServerDisconnect looks clients
		// up by conn.connectionId.
		clients.Add(gameClient.id, gameClient);
		SceneManager.Self.addSceneListener(gameClient);
	}

	public override void OnServerDisconnect(NetworkConnection conn) {
		base.OnServerDisconnect (conn);
		SceneManager.Self.removeSceneListener(clients[conn.connectionId]);
		clients.Remove(conn.connectionId);
	}

	/// <summary>
	/// Reassembly state per connection id: pending chunks, their total length and the send id of
	/// the last chunk.
	/// </summary>
	Dictionary<int, Queue<byte[]>> partialMessageBuffers = new Dictionary<int, Queue<byte[]>>();
	Dictionary<int, uint> partialMessageBufferSizes = new Dictionary<int, uint>();
	Dictionary<int, ushort> lastMessageIds = new Dictionary<int, ushort>();
	void onMessage(NetworkMessage netMsg) {
		PartialMessage pm = netMsg.ReadMessage<PartialMessage>();
		int connId = netMsg.conn.connectionId;
		if(!partialMessageBuffers.ContainsKey(connId)) {
			partialMessageBuffers[connId] = new Queue<byte[]>();
			partialMessageBufferSizes[connId] = 0;
			lastMessageIds[connId] = 0;
		}
		Queue<byte[]> buffer = partialMessageBuffers[connId];
		// A new send id while chunks are pending discards the incomplete earlier message.
		if(lastMessageIds[connId] != pm.sendId && buffer.Count > 0) {
			buffer.Clear();
			partialMessageBufferSizes[connId] = 0;
		}
		lastMessageIds[connId] = pm.sendId;
		buffer.Enqueue(pm.data);
		partialMessageBufferSizes[connId] += (uint)pm.data.Length;
		if(pm.endOfMessage) {
			byte[] data = new byte[partialMessageBufferSizes[connId]];
			int i = 0;
			while(buffer.Count > 0) {
				byte[] p = buffer.Dequeue();
				p.CopyTo(data, i);
				// Advancing by the full chunk size is correct because every chunk except the last
				// is exactly 1024 bytes long.
				i += NetworkGame.PartialMessage.maxBufferSize;
			}
			NetworkGame.Message m = NetworkGame.Message.ReadFrom(data);
			m.parseMessage();

			// The queue is already empty after the loop, so only the size counter needs resetting.
			partialMessageBufferSizes[connId] = 0;
		}
	}
}
