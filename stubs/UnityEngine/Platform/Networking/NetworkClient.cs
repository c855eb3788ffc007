// Stands in for Unity's engine (UnityEngine.Networking.NetworkClient, UNET): connects only to a NetworkServer
// listening in this process on the same port; elsewhere it never connects.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		private readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

		public NetworkConnection connection { get; private set; }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public void Connect(string serverIp, int serverPort)
		{
			connection = new NetworkConnection { address = serverIp, handlers = handlers };
			if (NetworkServer.Accept(connection, serverIp, serverPort))
				connection.InvokeHandler(MsgType.Connect, new NetworkReader(), 0);
		}

		public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }

		public void Disconnect()
		{
			if (connection != null)
				connection.Disconnect();
		}

		public void Shutdown()
		{
			Disconnect();
			connection = null;
		}
	}
}
