// Stand-in for the Unity engine's legacy networking and its master server, not Unity's code.
// Players talk over loopback TCP, one JSON message a line, from this player's own address (the
// setting STUB_ADDRESS, default 127.0.0.1). What arrives is read in the background and handled at
// the start of the next frame. The master server is a folder of room files (the setting
// STUB_MASTER_DIR, default stub_master in the temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum NetworkConnectionError
    {
        NoError,
        ConnectionFailed,
        TooManyConnectedPlayers,
        AlreadyConnectedToServer,
        CreateSocketOrThreadFailure
    }

    public enum NetworkDisconnection
    {
        LostConnection,
        Disconnected
    }

    public enum MasterServerEvent
    {
        HostListReceived
    }

    /// <summary>
    /// Only Others and All exist in this stub, whereas Unity's RPCMode also has Server and the
    /// buffered modes.
    /// </summary>
    public enum RPCMode
    {
        Others,
        All
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RPC : Attribute
    {
    }

    public struct NetworkPlayer
    {
        public int id;
        public string ipAddress;
        public int port;

        public override string ToString() => id.ToString();
    }

    public class HostData
    {
        public string gameType, gameName;
        public string[] ip;
        public int port;
    }

    public class NetworkView : Behaviour
    {
        public int viewID;
        public NetworkPlayer owner;
        public bool isMine = true;

        /// <summary>Runs the [RPC] method on the same object on the other side, and here too for All.</summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Network.Send(new Network.Message { kind = "rpc", view = viewID, method = name, args = args });
            if (mode == RPCMode.All) Network.Run(gameObject, name, args.Select(a => JsonSerializer.SerializeToElement(a)).ToArray());
        }
    }

    public static class Network
    {
        public class Message
        {
            public string kind, prefab, method;
            public int view, owner;
            public float[] pose;
            public object[] args;
        }

        class Link
        {
            public TcpClient tcp;
            public StreamWriter writer;
            public NetworkPlayer player;
            public volatile bool closed, bye;
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
        static TcpListener listener;
        static int maxConnections, nextPlayer, nextView;
        static readonly List<Link> clients = new List<Link>();
        static Link server;
        static NetworkPlayer me;
        /// <summary>The host's buffered instantiates, sent to a client that joins later.</summary>
        static readonly List<Message> buffer = new List<Message>();

        internal static int listenPort;

        internal static string Address => Application.Setting("STUB_ADDRESS", "127.0.0.1");

        public static bool isServer => listener != null;

        public static bool isClient => server != null;

        public static NetworkPlayer[] connections
        {
            get
            {
                lock (clients) return server != null ? new[] { server.player } : clients.Select(c => c.player).ToArray();
            }
        }

        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the machine has a public IP
        /// address.
        /// </summary>
        public static bool HavePublicAddress() => false;

        /// <summary>
        /// useNat is ignored in this stub, whereas Unity uses NAT punch-through when it is true.
        /// The socket listens only on the STUB_ADDRESS address.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (listener == null)
            {
                try
                {
                    listener = new TcpListener(IPAddress.Parse(Address), listenPort);
                    listener.Start();
                }
                catch (SocketException e)
                {
                    listener = null;
                    Debug.LogError("[Network] cannot listen: " + e.Message);
                    return NetworkConnectionError.CreateSocketOrThreadFailure;
                }
                maxConnections = connections;
                Network.listenPort = listenPort;
                nextPlayer = 1;
                me = new NetworkPlayer { id = 0, ipAddress = Address, port = listenPort };
                new Thread(() => Accept(listener)) { IsBackground = true }.Start();
            }
            Post(() => SceneManager.Broadcast("OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        static void Accept(TcpListener on)
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = on.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var end = (IPEndPoint)tcp.Client.RemoteEndPoint;
                var link = new Link { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
                lock (clients)
                {
                    if (clients.Count >= maxConnections)
                    {
                        Write(link, new Message { kind = "full" });
                        tcp.Close();
                        continue;
                    }
                    link.player = new NetworkPlayer { id = nextPlayer++, ipAddress = end.Address.ToString(), port = end.Port };
                    clients.Add(link);
                    Write(link, new Message { kind = "welcome", owner = link.player.id });
                    buffer.ForEach(m => Write(link, m));
                }
                Read(link, new StreamReader(tcp.GetStream()));
            }
        }

        /// <summary>Connects at once or fails: nobody answers, the room is full, or this side is a server.</summary>
        public static NetworkConnectionError Connect(HostData host)
        {
            // Unity's Connect returns without waiting and reports the outcome later through
            // OnConnectedToServer or OnFailedToConnect. This stub blocks for up to one second to
            // connect and up to two seconds for the welcome line, and it returns the failure
            // directly as well as posting OnFailedToConnect.
            var error = NetworkConnectionError.NoError;
            if (isServer || isClient) error = NetworkConnectionError.AlreadyConnectedToServer;
            else
            {
                var tcp = new TcpClient(new IPEndPoint(IPAddress.Parse(Address), 0));
                try
                {
                    if (!tcp.ConnectAsync(host.ip[0], host.port).Wait(1000)) throw new TimeoutException();
                    tcp.ReceiveTimeout = 2000;
                    var reader = new StreamReader(tcp.GetStream());
                    var first = JsonSerializer.Deserialize<Message>(reader.ReadLine() ?? "{}", json);
                    if (first.kind != "welcome") error = NetworkConnectionError.TooManyConnectedPlayers;
                    else
                    {
                        tcp.ReceiveTimeout = 0;
                        me = new NetworkPlayer { id = first.owner, ipAddress = Address, port = ((IPEndPoint)tcp.Client.LocalEndPoint).Port };
                        server = new Link { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
                        server.player = new NetworkPlayer { id = 0, ipAddress = host.ip[0], port = host.port };
                        Post(() => SceneManager.Broadcast("OnConnectedToServer"));
                        Read(server, reader);
                    }
                }
                catch (Exception)
                {
                    error = NetworkConnectionError.ConnectionFailed;
                }
                if (error != NetworkConnectionError.NoError) tcp.Close();
            }
            if (error != NetworkConnectionError.NoError) Post(() => SceneManager.Broadcast("OnFailedToConnect", error));
            return error;
        }

        static void Read(Link link, StreamReader reader)
        {
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var m = JsonSerializer.Deserialize<Message>(line, json);
                        if (m.kind == "bye") link.bye = true;
                        else Post(() => Handle(link, m));
                    }
                }
                catch (Exception)
                {
                }
                Post(() => Dropped(link));
            }) { IsBackground = true }.Start();
        }

        internal static void Post(Action work)
        {
            lock (SceneManager.posted) SceneManager.posted.Enqueue(work);
        }

        static void Write(Link link, Message m)
        {
            try
            {
                lock (link) link.writer.WriteLine(JsonSerializer.Serialize(m, json));
            }
            catch (Exception)
            {
            }
        }

        internal static void Send(Message m)
        {
            if (server != null) Write(server, m);
            lock (clients) clients.ForEach(c => Write(c, m));
        }

        static void Handle(Link link, Message m)
        {
            if (link.closed) return;
            if (m.kind == "inst")
            {
                if (isServer) lock (clients) buffer.Add(m);
                var p = m.pose;
                Spawn(SceneManager.prefabs[m.prefab], new Vector3(p[0], p[1], p[2]), new Quaternion(p[3], p[4], p[5], p[6]), m, false);
            }
            else if (m.kind == "destroy") DestroyOwned(m.owner);
            else if (m.kind == "rpc")
            {
                var view = Views().FirstOrDefault(v => v.viewID == m.view);
                if (view != null) Run(view.gameObject, m.method, m.args.Cast<JsonElement>().ToArray());
            }
        }

        static void Dropped(Link link)
        {
            if (link.closed) return;
            link.closed = true;
            link.tcp.Close();
            if (link == server)
            {
                server = null;
                SceneManager.Broadcast("OnDisconnectedFromServer", link.bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
            }
            else
            {
                lock (clients) clients.Remove(link);
                SceneManager.Broadcast("OnPlayerDisconnected", link.player);
            }
        }

        internal static void Run(GameObject target, string method, JsonElement[] args)
        {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToList())
            {
                var m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m?.GetCustomAttribute<RPC>() == null) continue;
                var types = m.GetParameters();
                SceneManager.Call(script, method, args.Select((a, i) => a.Deserialize(types[i].ParameterType)).ToArray());
            }
        }

        static IEnumerable<NetworkView> Views() => SceneManager.objects.ToList().Select(g => g.GetComponent<NetworkView>()).Where(v => v != null);

        static Object Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Message m, bool mine)
        {
            var copy = Object.Instantiate(prefab, position, rotation);
            var view = ((GameObject)copy).GetComponent<NetworkView>();
            view.viewID = m.view;
            view.owner = new NetworkPlayer { id = m.owner };
            view.isMine = mine;
            return copy;
        }

        /// <summary>Makes the object here (isMine) and on the other side (not isMine) from the prefab of the same name.</summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            // The group argument is ignored in this stub, whereas Unity places the object in that
            // network group.
            var m = new Message
            {
                kind = "inst", prefab = prefab.name, view = me.id * 1000 + ++nextView, owner = me.id,
                pose = new[] { position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w }
            };
            if (isServer) lock (clients) buffer.Add(m);
            Send(m);
            return Spawn((GameObject)prefab, position, rotation, m, true);
        }

        public static void RemoveRPCs(NetworkPlayer player)
        {
            // Only instantiates are buffered in this stub, so this drops the player's buffered
            // instantiates, whereas Unity's RemoveRPCs removes every buffered RPC of that player.
            lock (clients) buffer.RemoveAll(m => m.owner == player.id);
        }

        public static void DestroyPlayerObjects(NetworkPlayer player)
        {
            DestroyOwned(player.id);
            Send(new Message { kind = "destroy", owner = player.id });
        }

        static void DestroyOwned(int owner)
        {
            foreach (var v in Views().Where(v => v.owner.id == owner)) Object.Destroy(v.gameObject);
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            Link link;
            lock (clients) link = server ?? clients.FirstOrDefault(c => c.player.id == target.id);
            if (link != null) Close(link, sendDisconnectionNotification);
        }

        static void Close(Link link, bool notify)
        {
            if (notify) Write(link, new Message { kind = "bye" });
            link.closed = true;
            link.tcp.Close();
            if (link == server)
            {
                server = null;
                Post(() => SceneManager.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
            }
            else lock (clients) clients.Remove(link);
        }

        /// <summary>Closes every connection and stops listening.</summary>
        public static void Disconnect()
        {
            if (server != null) Close(server, true);
            foreach (var c in connections.ToList()) CloseConnection(c, true);
            if (listener == null) return;
            listener.Stop();
            listener = null;
            lock (clients) buffer.Clear();
            Post(() => SceneManager.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
        }
    }

    public static class MasterServer
    {
        static HostData[] list = new HostData[0];
        static string registered;

        static string Folder => Application.Setting("STUB_MASTER_DIR", Path.Combine(Path.GetTempPath(), "stub_master"));

        /// <summary>Writes this player's room: type, name, address, port.</summary>
        public static void RegisterHost(string gameTypeName, string gameName)
        {
            Directory.CreateDirectory(Folder);
            registered = Path.Combine(Folder, Network.Address + ".room");
            File.WriteAllLines(registered, new[] { gameTypeName, gameName, Network.Address, Network.listenPort.ToString() });
        }

        public static void UnregisterHost()
        {
            if (registered != null) File.Delete(registered);
            registered = null;
        }

        /// <summary>Reads the rooms of that type; OnMasterServerEvent(HostListReceived) comes in the next frame.</summary>
        public static void RequestHostList(string gameTypeName)
        {
            var rooms = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.room").OrderBy(f => f) : Enumerable.Empty<string>();
            list = rooms.Select(File.ReadAllLines).Where(l => l.Length == 4 && l[0] == gameTypeName)
                .Select(l => new HostData { gameType = l[0], gameName = l[1], ip = new[] { l[2] }, port = int.Parse(l[3]) }).ToArray();
            Network.Post(() => SceneManager.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived));
        }

        public static HostData[] PollHostList() => list;

        public static void ClearHostList() => list = new HostData[0];
    }
}
