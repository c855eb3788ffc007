// Stands in for Unity's engine (UnityEngine.Networking.NetworkServer, UNET): listens on a port of this process only:
// NetworkClients in this process that connect to it get a loopback connection.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		private static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		private static int nextConnectionId = 1;

		public static bool active { get; private set; }
		public static int listenPort { get; private set; }
		public static List<NetworkConnection> connections { get; } = new List<NetworkConnection>();

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public static bool Listen(int serverPort)
		{
			active = true;
			listenPort = serverPort;
			return true;
		}

		// A client of this process asks to connect: its connection gets a peer at the server, which hears Connect.
		internal static bool Accept(NetworkConnection client, string address, int port)
		{
			if (!active || port != listenPort || !(address == "localhost" || address == "127.0.0.1" || address == "::1"))
				return false;
			NetworkConnection conn = new NetworkConnection { connectionId = nextConnectionId++, address = "localClient", handlers = handlers, peer = client };
			client.peer = conn;
			connections.Add(conn);
			conn.InvokeHandler(MsgType.Connect, new NetworkReader(), 0);
			return true;
		}
	}
}
