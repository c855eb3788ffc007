// Stands in for Unity's engine (UnityEngine.Networking.NetworkConnection, UNET's transport): real: a TCP socket on
// this machine joins the two ends, in one process or two. Sent bytes (framed messages: size, type, body) go out at
// once; what arrives is read each frame by the player loop (Poll), before the scripts' Update, and each message is
// handed to the handlers of this end. A closed or broken socket makes both ends hear Disconnect.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		public int connectionId;
		public string address;

		internal Socket socket;
		internal Dictionary<short, NetworkMessageDelegate> handlers;
		// bytes received and not yet a whole message
		private readonly List<byte> received = new List<byte>();

		// Messages pending, messages buffered, bytes pending, buffered per second: sends leave at once, nothing waits.
		public void GetStatsOut(out int numMsgs, out int numBufferedMsgs, out int numBytes, out int lastBufferedPerSecond)
		{
			numMsgs = numBufferedMsgs = numBytes = lastBufferedPerSecond = 0;
		}

		// Bytes of one or more framed messages.
		public bool SendBytes(byte[] bytes, int numBytes, int channelId)
		{
			if (socket == null)
				return false;
			try
			{
				socket.Send(bytes, 0, numBytes, SocketFlags.None);
				return true;
			}
			catch (SocketException e)
			{
				Lost(e.Message);
				return false;
			}
		}

		public bool InvokeHandler(short msgType, NetworkReader reader, int channelId)
		{
			NetworkMessageDelegate handler;
			if (handlers == null || !handlers.TryGetValue(msgType, out handler))
				return false;
			handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader, channelId = channelId });
			return true;
		}

		// Reads what arrived and hands on each whole message; a closed socket is a disconnection.
		internal void Poll()
		{
			if (socket == null)
				return;
			byte[] chunk = new byte[4096];
			try
			{
				while (socket != null && socket.Available > 0)
				{
					int n = socket.Receive(chunk);
					for (int i = 0; i < n; i++)
						received.Add(chunk[i]);
				}
				if (socket != null && socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
				{
					Deliver();
					Lost("closed by the other end");
					return;
				}
			}
			catch (SocketException e)
			{
				Lost(e.Message);
				return;
			}
			Deliver();
		}

		private void Deliver()
		{
			while (received.Count >= 4)
			{
				int size = received[0] | received[1] << 8;
				if (received.Count < 4 + size)
					break;
				short msgType = (short)(received[2] | received[3] << 8);
				byte[] body = received.GetRange(4, size).ToArray();
				received.RemoveRange(0, 4 + size);
				InvokeHandler(msgType, new NetworkReader(body), 0);
			}
		}

		private void Lost(string why)
		{
			Debug.Log("NetworkConnection " + connectionId + " (" + address + "): " + why);
			Disconnect();
		}

		// This end closes; it hears Disconnect, and the other end hears it when its socket closes.
		public void Disconnect()
		{
			Socket s = socket;
			if (s == null)
				return;
			socket = null;
			try { s.Shutdown(SocketShutdown.Both); }
			catch (SocketException) { }
			s.Close();
			NetworkServer.connections.Remove(this);
			InvokeHandler(MsgType.Disconnect, new NetworkReader(), 0);
		}
	}
}
