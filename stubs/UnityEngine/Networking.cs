// Stand-in for the Unity engine's UNet, not UNet: one scene holds the server's side and, in a
// client's run, that client's side; there is no second machine. Remote players are other
// machines that the host connects and disconnects with stand-in-only calls.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SyncVarAttribute : System.Attribute
    {
        public string hook;
    }

    // Commands are plain calls: the scene is the server's.
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class CommandAttribute : System.Attribute { }

    public class NetworkConnection
    {
        public GameObject playerObject;
    }

    public static class NetworkServer
    {
        public static bool active;
        public static void Spawn(GameObject obj) { }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        static Dictionary<System.Type, List<(FieldInfo field, MethodInfo hook)>> hooked = new Dictionary<System.Type, List<(FieldInfo, MethodInfo)>>();
        [System.NonSerialized] object[] seen;

        // The server's side runs in this scene once a server or a client runs here.
        public bool isServer { get { return NetworkServer.active || NetworkManager.clientActive; } }
        public bool isLocalPlayer { get { return gameObject.localPlayer; } }

        static List<(FieldInfo field, MethodInfo hook)> Hooks(System.Type type)
        {
            if (hooked.TryGetValue(type, out var list)) return list;
            list = new List<(FieldInfo, MethodInfo)>();
            for (System.Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    SyncVarAttribute sv = f.GetCustomAttribute<SyncVarAttribute>();
                    if (sv != null && !string.IsNullOrEmpty(sv.hook))
                        list.Add((f, Engine.Find(type, sv.hook, 1)));
                }
            hooked[type] = list;
            return list;
        }

        // The values the client has seen: the first value (after Awake) calls no hook.
        internal void Snapshot()
        {
            seen = Hooks(GetType()).ConvertAll(h => h.field.GetValue(this)).ToArray();
        }

        // Where this run has its own client, a changed SyncVar calls its hook with the new value.
        internal static void RunHooks()
        {
            if (!NetworkManager.clientActive) return;
            foreach (Component c in Engine.components.ToArray())
            {
                if (!(c is NetworkBehaviour nb) || nb.destroyed || nb.seen == null) continue;
                var hooks = Hooks(nb.GetType());
                for (int i = 0; i < hooks.Count; i++)
                {
                    object value = hooks[i].field.GetValue(nb);
                    if (Equals(value, nb.seen[i])) continue;
                    nb.seen[i] = value;
                    Engine.Call(nb, hooks[i].hook, new[] { value });
                }
            }
        }

        internal static void SnapshotAll()
        {
            foreach (Component c in Engine.components)
                if (c is NetworkBehaviour nb && nb.awakened) nb.Snapshot();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        internal static bool clientActive;

        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public string onlineScene = "";
        public string offlineScene = "";

        [System.NonSerialized] List<NetworkConnection> connections = new List<NetworkConnection>();
        [System.NonSerialized] NetworkConnection localConnection;
        [System.NonSerialized] bool connecting;

        // One manager lives across scenes; a later one destroys itself.
        void Awake()
        {
            if (singleton && singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }

        // Destroys the connection's player.
        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            if (conn.playerObject) Destroy(conn.playerObject);
        }

        public bool StartServer()
        {
            NetworkServer.active = true;
            if (onlineScene != "") Engine.LoadScene(onlineScene);
            return true;
        }

        // Connects this run's own player to the server's side in the same scene; like a real
        // connection it takes a moment: the player joins at the end of the next frame.
        public void StartClient()
        {
            clientActive = true;
            if (onlineScene != "") Engine.LoadScene(onlineScene);
            connecting = true;
        }

        internal static void FinishConnect()
        {
            if (!singleton || !singleton.connecting) return;
            singleton.connecting = false;
            singleton.localConnection = singleton.Connect(true);
            NetworkBehaviour.SnapshotAll();
        }

        public void StopClient()
        {
            connecting = false;
            if (!clientActive) return;
            NetworkConnection local = localConnection;
            localConnection = null;
            if (local != null && connections.Contains(local)) Disconnect(local);
            Shutdown();
        }

        public void StopServer()
        {
            Shutdown();
        }

        public void StopHost()
        {
            StopClient();
            StopServer();
        }

        // Stand-in only: another machine's player joins, or leaves.
        public GameObject AddRemotePlayer() { return Connect(false).playerObject; }
        public void RemoveRemotePlayer(GameObject player)
        {
            NetworkConnection conn = connections.Find(c => c.playerObject == player);
            if (conn != null) Disconnect(conn);
        }

        NetworkConnection Connect(bool local)
        {
            NetworkConnection conn = new NetworkConnection();
            connections.Add(conn);
            OnServerConnect(conn);
            conn.playerObject = Instantiate(playerPrefab);
            conn.playerObject.localPlayer = local;
            return conn;
        }

        void Disconnect(NetworkConnection conn)
        {
            connections.Remove(conn);
            OnServerDisconnect(conn);
        }

        void Shutdown()
        {
            if (!NetworkServer.active && !clientActive) return;
            foreach (NetworkConnection c in connections)
                if (c.playerObject) Destroy(c.playerObject);
            connections.Clear();
            localConnection = null;
            NetworkServer.active = false;
            clientActive = false;
            if (offlineScene != "") Engine.LoadScene(offlineScene);
        }

        internal static void ResetAll()
        {
            singleton = null;
            clientActive = false;
            NetworkServer.active = false;
        }
    }
}
