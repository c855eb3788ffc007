// Stands in for Unity's engine (UnityEngine.Networking.NetworkManager, NetworkIdentity, UNET): starts the loopback
// server and client of this process and calls the virtual hooks the game overrides.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public NetworkClient client;

		public bool StartServer()
		{
			singleton = this;
			NetworkServer.RegisterHandler(MsgType.Connect, m => OnServerConnect(m.conn));
			NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
			return NetworkServer.Listen(networkPort);
		}

		public NetworkClient StartClient()
		{
			singleton = this;
			client = new NetworkClient();
			client.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
			client.Connect(networkAddress, networkPort);
			return client;
		}

		public void StopClient()
		{
			if (client == null)
				return;
			NetworkClient c = client;
			client = null;
			c.Shutdown();
		}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
		}

		// The server went away: the client stops.
		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}
	}

	public sealed class NetworkIdentity : MonoBehaviour
	{
	}
}
