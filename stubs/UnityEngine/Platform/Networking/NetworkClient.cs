// Stands in for Unity's engine (UnityEngine.Networking.NetworkClient, UNET): real: connects by TCP to a server of
// this machine; Connect returns at once, and a later frame tells Connect, or logs the failure and tells Disconnect.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		private static readonly List<NetworkClient> active = new List<NetworkClient>();
		private readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		private Socket pending;
		private Task connecting;

		public NetworkConnection connection { get; private set; }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public void Connect(string serverIp, int serverPort)
		{
			connection = new NetworkConnection { address = serverIp + ":" + serverPort, handlers = handlers };
			pending = new Socket(SocketType.Stream, ProtocolType.Tcp);
			pending.NoDelay = true;
			connecting = pending.ConnectAsync(serverIp, serverPort);
			active.Add(this);
		}

		public void Disconnect()
		{
			if (connection != null)
				connection.Disconnect();
		}

		public void Shutdown()
		{
			active.Remove(this);
			if (pending != null)
				pending.Close();
			pending = null;
			Disconnect();
			connection = null;
		}

		internal static void PollAll()
		{
			foreach (NetworkClient client in active.ToArray())
				client.Poll();
		}

		private void Poll()
		{
			if (pending != null && connecting.IsCompleted)
			{
				Socket socket = pending;
				pending = null;
				if (connecting.IsCompletedSuccessfully)
				{
					connection.socket = socket;
					connection.InvokeHandler(MsgType.Connect, new NetworkReader(), 0);
				}
				else
				{
					socket.Close();
					Debug.LogError("NetworkClient: could not connect to " + connection.address + ": " + connecting.Exception.GetBaseException().Message);
					active.Remove(this);
					connection.InvokeHandler(MsgType.Disconnect, new NetworkReader(), 0);
					return;
				}
			}
			if (connection != null)
				connection.Poll();
		}
	}
}
