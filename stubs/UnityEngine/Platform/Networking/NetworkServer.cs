// Stands in for Unity's engine (UnityEngine.Networking.NetworkServer, UNET): real: listens on a TCP port of this
// machine (loopback; port 0 takes a free one, listenPort tells which); each frame the player loop accepts the clients
// that came (they hear Connect) and reads what its connections received.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		private static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		private static int nextConnectionId = 1;
		private static TcpListener listener;

		public static int listenPort { get; private set; }
		public static List<NetworkConnection> connections { get; } = new List<NetworkConnection>();

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

		public static bool Listen(int serverPort)
		{
			try
			{
				listener = new TcpListener(IPAddress.Loopback, serverPort);
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("NetworkServer: can't listen on port " + serverPort + ": " + e.Message);
				listener = null;
				return false;
			}
			listenPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			return true;
		}

		public static void Shutdown()
		{
			foreach (NetworkConnection conn in connections.ToArray())
				conn.Disconnect();
			if (listener != null)
				listener.Stop();
			listener = null;
		}

		internal static void Poll()
		{
			while (listener != null && listener.Pending())
			{
				Socket socket = listener.AcceptSocket();
				socket.NoDelay = true;
				NetworkConnection conn = new NetworkConnection { connectionId = nextConnectionId++, address = socket.RemoteEndPoint.ToString(), handlers = handlers, socket = socket };
				connections.Add(conn);
				conn.InvokeHandler(MsgType.Connect, new NetworkReader(), 0);
			}
			foreach (NetworkConnection conn in connections.ToArray())
				conn.Poll();
		}
	}
}
