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

		public bool isNetworkActive { get { return NetworkServer.active || client != null; } }

		public bool StartServer()
		{
			singleton = this;
			NetworkServer.RegisterHandler(MsgType.Connect, m => OnServerConnect(m.conn));
			NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
			if (!NetworkServer.Listen(networkPort))
				return false;
			OnStartServer();
			return true;
		}

		public NetworkClient StartClient()
		{
			singleton = this;
			client = new NetworkClient();
			client.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
			client.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
			OnStartClient(client);
			client.Connect(networkAddress, networkPort);
			return client;
		}

		public NetworkClient StartHost()
		{
			if (!StartServer())
				return null;
			OnStartHost();
			return StartClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active)
				return;
			OnStopServer();
			NetworkServer.Shutdown();
		}

		public void StopClient()
		{
			if (client == null)
				return;
			OnStopClient();
			NetworkClient c = client;
			client = null;
			c.Shutdown();
		}

		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
		}

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
		}

		// The server went away: the client stops.
		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient(NetworkClient client)
		{
		}

		public virtual void OnStartHost()
		{
		}

		public virtual void OnStopServer()
		{
		}

		public virtual void OnStopClient()
		{
		}

		public virtual void OnStopHost()
		{
		}
	}

	public sealed class NetworkIdentity : MonoBehaviour
	{
		public bool isServer { get { return NetworkServer.active; } }
		public bool isClient { get { return NetworkManager.singleton != null && NetworkManager.singleton.client != null; } }
		public bool localPlayerAuthority;
	}
}
