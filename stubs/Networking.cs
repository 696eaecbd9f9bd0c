// Stand-in for Unity's networking, UNet and the legacy Network/MasterServer API: plain, in one process on this machine. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Fields with this attribute are never synchronized here; in UNet the server's value reaches
    /// clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute { }

    public class NetworkWriter { }
    public class NetworkReader { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public virtual void OnStartLocalPlayer() { }
        // Writes nothing and says so.
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        internal static void MakeLocal(GameObject player)
        {
            foreach (var b in player.GetComponents<NetworkBehaviour>()) b.isLocalPlayer = true;
            foreach (var b in player.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
        }
    }

    public class NetworkTransform : NetworkBehaviour { }

    public class NetworkConnection
    {
        internal readonly List<GameObject> players = new List<GameObject>();
    }

    public class NetworkClient
    {
        public NetworkConnection connection { get; internal set; }
    }

    public sealed class NetworkServer
    {
        static int? port;
        public static bool active => port != null;
        internal static int? listenPort => port;
        internal static void Reset() => port = null;

        /// <summary>
        /// Only records the port for this process and opens no socket, unlike UNet.
        /// </summary>
        public static bool Listen(int serverPort)
        {
            if (port != null && port != serverPort) return false;
            port = serverPort;
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var p in conn.players) Object.Destroy(p);
            conn.players.Clear();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;

        void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public NetworkClient StartHost()
        {
            if (!NetworkServer.Listen(networkPort))
            {
                Debug.LogError("StartHost: could not listen on port " + networkPort);
                return null;
            }
            return Join();
        }

        /// <summary>
        /// Returns null when nothing here listens; UNet's StartClient returns the client and
        /// reports a failed connection later.
        /// </summary>
        public NetworkClient StartClient()
        {
            if (networkAddress != "localhost" || NetworkServer.listenPort != networkPort)
            {
                Debug.LogError("Failed to connect to " + networkAddress + ":" + networkPort + ": no server listens there");
                return null;
            }
            return Join();
        }

        NetworkClient Join()
        {
            var client = new NetworkClient { connection = new NetworkConnection() };
            if (playerPrefab != null)
            {
                var player = (GameObject)Instantiate(playerPrefab);
                client.connection.players.Add(player);
                NetworkBehaviour.MakeLocal(player);
            }
            return client;
        }

        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        internal static readonly List<NetworkDiscovery> servers = new List<NetworkDiscovery>();
        public string broadcastData = "HELLO";
        bool initialized, listening;

        public bool Initialize() => initialized = true;

        public bool StartAsServer()
        {
            if (!Ready("StartAsServer")) return false;
            servers.Add(this);
            return true;
        }

        public bool StartAsClient() => listening = Ready("StartAsClient");

        bool Ready(string call)
        {
            if (!initialized) Debug.LogError("NetworkDiscovery " + call + " Not Initialized");
            return initialized;
        }

        /// <summary>
        /// Each listening instance gets every started server's data once a frame, from localhost,
        /// with no UDP broadcast or interval as in UNet.
        /// </summary>
        void Update()
        {
            if (!listening) return;
            foreach (var s in servers.ToList())
                if (s && s != this) OnReceivedBroadcast("localhost", s.broadcastData);
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}

namespace UnityEngine
{
    public struct NetworkPlayer { }

    public class HostData
    {
        public string gameType;
        public string gameName;
    }

    public static class Network
    {
        public static bool isClient;
        public static bool isServer { get; internal set; }
        public static bool isMessageQueueRunning = true;

        /// <summary>The object belongs to this peer, so its network scripts are the local player's.</summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            var copy = Object.Instantiate(prefab, position, rotation);
            NetworkBehaviour.MakeLocal(copy as GameObject ?? ((Component)copy).gameObject);
            return copy;
        }

        public static void InitializeServer(int connections, int listenPort, bool useNat)
        {
            isServer = true;
            Engine.SendToScene("OnServerInitialized");
        }

        /// <summary>
        /// Ignores the host and succeeds at once; Unity can report OnFailedToConnect instead.
        /// </summary>
        public static void Connect(HostData host)
        {
            isClient = true;
            Engine.SendToScene("OnConnectedToServer");
        }
    }

    public static class MasterServer
    {
        // This process is one host: registering again updates its listing.
        internal static HostData listed;
        internal static readonly List<HostData> received = new List<HostData>();

        public static void RegisterHost(string gameTypeName, string gameName)
        {
            listed = new HostData { gameType = gameTypeName, gameName = gameName };
        }

        public static void RequestHostList(string gameTypeName)
        {
            received.Clear();
            if (listed != null && listed.gameType == gameTypeName) received.Add(listed);
        }

        public static HostData[] PollHostList() => received.ToArray();
        public static void ClearHostList() => received.Clear();
    }
}
