// Stands in for Unity's engine (UnityEngine.Networking.NetworkConnection, UNET): no sockets: a connection joins two
// ends in this process and hands each framed message straight to the handlers of the other end.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		public int connectionId;
		public string address;

		// The other end, and the handlers of the end this connection belongs to.
		internal NetworkConnection peer;
		internal Dictionary<short, NetworkMessageDelegate> handlers;

		// Messages pending, messages buffered, bytes pending, buffered per second: nothing waits here.
		public void GetStatsOut(out int numMsgs, out int numBufferedMsgs, out int numBytes, out int lastBufferedPerSecond)
		{
			numMsgs = numBufferedMsgs = numBytes = lastBufferedPerSecond = 0;
		}

		public bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(msgType);
			msg.Serialize(writer);
			writer.FinishMessage();
			return SendBytes(writer.ToArray(), writer.Position, 0);
		}

		// Bytes of one or more framed messages (size, type, body).
		public bool SendBytes(byte[] bytes, int numBytes, int channelId)
		{
			if (peer == null)
				return false;
			NetworkReader frames = new NetworkReader(bytes);
			while (frames.Position + 4 <= numBytes)
			{
				ushort size = frames.ReadUInt16();
				short msgType = frames.ReadInt16();
				peer.InvokeHandler(msgType, new NetworkReader(frames.ReadBytes(size)), channelId);
			}
			return true;
		}

		public bool InvokeHandler(short msgType, NetworkReader reader, int channelId)
		{
			NetworkMessageDelegate handler;
			if (handlers == null || !handlers.TryGetValue(msgType, out handler))
				return false;
			handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader, channelId = channelId });
			return true;
		}

		// Both ends hear Disconnect.
		public void Disconnect()
		{
			NetworkConnection other = peer;
			if (other == null)
				return;
			peer = null;
			other.peer = null;
			NetworkServer.connections.Remove(this);
			NetworkServer.connections.Remove(other);
			InvokeHandler(MsgType.Disconnect, new NetworkReader(), 0);
			other.InvokeHandler(MsgType.Disconnect, new NetworkReader(), 0);
		}
	}
}
