// Stand-in for the game engine's old networking layer (UnityEngine.Networking), written for this
// project. It talks only to loopback addresses of this machine: a TCP server and client for the
// match, a UDP broadcast for discovery. Messages are a 2-byte length, a 2-byte type and a body, the
// layout that the game's own command calls write.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// This SyncVar takes no arguments, unlike UNet's, whose hook names a method called on clients
    /// when the value changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        public void Write(short value) { stream.Write(BitConverter.GetBytes(value), 0, 2); }
        public void Write(uint value) { stream.Write(BitConverter.GetBytes(value), 0, 4); }
        public void Write(bool value) { stream.WriteByte(value ? (byte)1 : (byte)0); }

        /// <summary>
        /// Unlike UNet, which writes a two-byte length before the UTF-8 bytes and writes an empty
        /// string for null, this writes a packed length, and a null value throws from
        /// Encoding.GetBytes.
        /// </summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WritePackedUInt32((uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Seven bits a byte, low bits first; the high bit says that more follow.</summary>
        public void WritePackedUInt32(uint value)
        {
            // Unlike UNet's packed form, which keeps values up to 240 in a single byte and marks
            // longer forms by the first byte's value, this is plain seven-bit groups. For example,
            // 300 becomes the bytes 0xAC 0x02.
            while (value >= 0x80)
            {
                stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            stream.WriteByte((byte)value);
        }

        internal static NetworkWriter Message(short type)
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write(type);
            return writer;
        }

        /// <summary>The bytes, with the body's length put in the first two.</summary>
        internal byte[] Finish()
        {
            byte[] bytes = stream.ToArray();
            BitConverter.GetBytes((ushort)(bytes.Length - 4)).CopyTo(bytes, 0);
            return bytes;
        }
    }

    public class NetworkReader
    {
        readonly byte[] data;
        int position;

        internal NetworkReader(byte[] data) { this.data = data; }

        public bool ReadBoolean() { return data[position++] != 0; }

        internal ushort ReadUInt16()
        {
            position += 2;
            return BitConverter.ToUInt16(data, position - 2);
        }

        internal uint ReadUInt32()
        {
            position += 4;
            return BitConverter.ToUInt32(data, position - 4);
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = data[position++];
                value |= (uint)(b & 0x7f) << shift;
                if (b < 0x80)
                    return value;
            }
        }

        public string ReadString()
        {
            int length = (int)ReadPackedUInt32();
            position += length;
            return Encoding.UTF8.GetString(data, position - length, length);
        }
    }

    public static class NetworkCRC
    {
        internal static readonly Dictionary<string, int> behaviours = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) { behaviours[name] = channel; }
    }

    /// <summary>One TCP connection; whole messages are read from it when they have arrived.</summary>
    public class NetworkConnection
    {
        readonly TcpClient tcp;
        readonly List<byte> received = new List<byte>();
        internal GameObject playerObject;
        internal bool closed;

        internal NetworkConnection(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
        }

        internal void Send(byte[] message)
        {
            try { tcp.GetStream().Write(message, 0, message.Length); }
            catch (Exception) { closed = true; }
        }

        internal List<NetworkReader> Receive()
        {
            List<NetworkReader> messages = new List<NetworkReader>();
            try
            {
                Socket socket = tcp.Client;
                if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
                    closed = true;
                byte[] buffer = new byte[4096];
                while (socket.Available > 0)
                    received.AddRange(buffer.Take(socket.Receive(buffer)));
            }
            catch (Exception) { closed = true; }
            while (received.Count >= 4 && received.Count >= 4 + (received[0] | received[1] << 8))
            {
                int length = 4 + (received[0] | received[1] << 8);
                messages.Add(new NetworkReader(received.GetRange(0, length).ToArray()));
                received.RemoveRange(0, length);
            }
            return messages;
        }

        internal void Close() { tcp.Close(); }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        internal static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> commands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
        internal static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> syncLists = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

        /// <summary>
        /// Here any behaviour reports isServer while the server is listening. In UNet it is true
        /// only for objects spawned on the server.
        /// </summary>
        public bool isServer { get { return NetworkServer.active; } }
        /// <summary>On the server, the connection of the client that owns this object.</summary>
        public NetworkConnection connectionToClient { get; internal set; }
        public uint syncVarDirtyBits { get; internal set; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!EqualityComparer<T>.Default.Equals(value, fieldValue))
            {
                fieldValue = value;
                syncVarDirtyBits |= dirtyBit;
            }
        }

        /// <summary>
        /// The channel and command name are ignored here, and there is no authority check. UNet
        /// refuses to send a command for an object the client has no authority over and logs an
        /// error instead.
        /// </summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) { NetworkClient.Send(writer.Finish()); }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }

        protected static void RegisterSyncListDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { syncLists[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }

        internal static void Invoke(Dictionary<int, KeyValuePair<Type, CmdDelegate>> table, Dictionary<uint, NetworkIdentity> objects, NetworkReader reader, uint netId, int hash)
        {
            NetworkIdentity identity;
            KeyValuePair<Type, CmdDelegate> handler;
            if (objects.TryGetValue(netId, out identity) && table.TryGetValue(hash, out handler))
                handler.Value((NetworkBehaviour)identity.gameObject.GetComponent(handler.Key), reader);
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
        public virtual void OnStartLocalPlayer() { }
    }

    /// <summary>A list of ints whose changes on the server are sent to the clients, one message each.</summary>
    public class SyncListInt
    {
        const uint opAdd = 0, opClear = 1, opSet = 2;
        readonly List<int> items = new List<int>();
        NetworkBehaviour behaviour;
        int cmdHash;

        public int Count { get { return items.Count; } }

        public int this[int index]
        {
            get { return items[index]; }
            set
            {
                if (items[index] == value)
                    return;
                items[index] = value;
                Send(opSet, index, value);
            }
        }

        public void InitializeBehaviour(NetworkBehaviour beh, int hash)
        {
            behaviour = beh;
            cmdHash = hash;
        }

        public void Add(int item)
        {
            items.Add(item);
            Send(opAdd, 0, item);
        }

        public void Clear()
        {
            items.Clear();
            Send(opClear, 0, 0);
        }

        void Send(uint op, int index, int item)
        {
            NetworkIdentity identity = behaviour == null ? null : behaviour.GetComponent<NetworkIdentity>();
            if (!NetworkServer.active || identity == null || identity.netId == 0)
                return;
            NetworkWriter writer = NetworkWriter.Message(NetworkServer.MsgSyncList);
            writer.WritePackedUInt32(identity.netId);
            writer.WritePackedUInt32((uint)cmdHash);
            writer.WritePackedUInt32(op);
            writer.WritePackedUInt32((uint)index);
            writer.WritePackedUInt32((uint)item);
            NetworkServer.SendToAll(writer.Finish());
        }

        public void HandleMsg(NetworkReader reader)
        {
            uint op = reader.ReadPackedUInt32();
            int index = (int)reader.ReadPackedUInt32();
            int item = (int)reader.ReadPackedUInt32();
            if (op == opAdd)
                items.Add(item);
            else if (op == opClear)
                items.Clear();
            else
                items[index] = item;
        }

        public static void WriteInstance(NetworkWriter writer, SyncListInt list)
        {
            writer.WritePackedUInt32((uint)list.items.Count);
            foreach (int item in list.items)
                writer.WritePackedUInt32((uint)item);
        }

        public static void ReadReference(NetworkReader reader, SyncListInt list)
        {
            list.items.Clear();
            for (uint n = reader.ReadPackedUInt32(); n > 0; n--)
                list.items.Add((int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// The server side: accepts clients on loopback, gives each its player object, spawns objects
    /// on the clients, runs their commands and sends the objects' changed state every frame.
    /// </summary>
    public static class NetworkServer
    {
        internal const short MsgSpawn = 3, MsgCommand = 5, MsgUpdateVars = 8, MsgSyncList = 9;
        public static bool active { get; private set; }
        static TcpListener listener;
        static NetworkManager manager;
        static uint lastNetId;
        static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();

        /// <summary>Each connection gets its player object as it is accepted.</summary>
        internal static int numPlayers { get { return connections.Count; } }

        internal static void Listen(NetworkManager networkManager)
        {
            try
            {
                listener = new TcpListener(IPAddress.Loopback, networkManager.networkPort);
                listener.Start();
                manager = networkManager;
                active = true;
            }
            catch (SocketException e) { Debug.LogError("StartServer: " + e.Message); }
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            identity.netId = ++lastNetId;
            objects[identity.netId] = identity;
            foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>())
                b.connectionToClient = conn;
            foreach (NetworkConnection c in connections)
                c.Send(SpawnMessage(identity, c));
            return true;
        }

        static byte[] SpawnMessage(NetworkIdentity identity, NetworkConnection to)
        {
            NetworkWriter writer = NetworkWriter.Message(MsgSpawn);
            writer.WritePackedUInt32(identity.netId);
            writer.Write(identity.gameObject.name);
            writer.Write(identity.gameObject == to.playerObject);
            foreach (NetworkBehaviour b in identity.gameObject.GetComponents<NetworkBehaviour>())
                b.OnSerialize(writer, true);
            return writer.Finish();
        }

        internal static void SendToAll(byte[] message)
        {
            foreach (NetworkConnection c in connections)
                c.Send(message);
        }

        internal static void Update()
        {
            if (!active)
                return;
            while (listener.Pending())
            {
                NetworkConnection connection = new NetworkConnection(listener.AcceptTcpClient());
                connections.Add(connection);
                foreach (NetworkIdentity existing in objects.Values)
                    connection.Send(SpawnMessage(existing, connection));
                connection.playerObject = Object.Instantiate(manager.playerPrefab);
                SpawnWithClientAuthority(connection.playerObject, connection);
            }
            foreach (NetworkConnection connection in connections.ToList())
            {
                foreach (NetworkReader reader in connection.Receive())
                {
                    reader.ReadUInt16();
                    if (reader.ReadUInt16() == MsgCommand)
                    {
                        int hash = (int)reader.ReadPackedUInt32();
                        NetworkBehaviour.Invoke(NetworkBehaviour.commands, objects, reader, reader.ReadUInt32(), hash);
                    }
                }
                if (connection.closed)
                {
                    connections.Remove(connection);
                    objects.Remove(connection.playerObject.GetComponent<NetworkIdentity>().netId);
                    Object.Destroy(connection.playerObject);
                    connection.Close();
                }
            }
            foreach (NetworkIdentity identity in objects.Values)
            {
                List<NetworkBehaviour> behaviours = identity.gameObject.GetComponents<NetworkBehaviour>();
                if (behaviours.All(b => b.syncVarDirtyBits == 0))
                    continue;
                NetworkWriter writer = NetworkWriter.Message(MsgUpdateVars);
                writer.WritePackedUInt32(identity.netId);
                foreach (NetworkBehaviour b in behaviours)
                {
                    b.OnSerialize(writer, false);
                    b.syncVarDirtyBits = 0;
                }
                SendToAll(writer.Finish());
            }
        }

        internal static void Stop()
        {
            if (!active)
                return;
            active = false;
            listener.Stop();
            foreach (NetworkConnection c in connections)
                c.Close();
            connections.Clear();
            foreach (NetworkIdentity identity in objects.Values)
                Object.Destroy(identity.gameObject);
            objects.Clear();
        }
    }

    /// <summary>The client side: one connection to the server and the objects it has spawned here.</summary>
    public static class NetworkClient
    {
        /// <summary>True while connected to a server; false again once the connection is gone.</summary>
        public static bool active { get; private set; }
        static NetworkConnection connection;
        static NetworkManager manager;
        static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();

        internal static void Connect(NetworkManager networkManager)
        {
            try
            {
                IPAddress address = Dns.GetHostAddresses(networkManager.networkAddress).First(IPAddress.IsLoopback);
                TcpClient tcp = new TcpClient(address.AddressFamily);
                tcp.Connect(address, networkManager.networkPort);
                connection = new NetworkConnection(tcp);
                manager = networkManager;
                active = true;
            }
            catch (Exception e) { Debug.LogError("StartClient: no server on this machine at " + networkManager.networkAddress + ": " + e.Message); }
        }

        internal static void Send(byte[] message)
        {
            if (active)
                connection.Send(message);
        }

        internal static void Update()
        {
            if (!active)
                return;
            foreach (NetworkReader reader in connection.Receive())
            {
                reader.ReadUInt16();
                short type = (short)reader.ReadUInt16();
                uint netId = reader.ReadPackedUInt32();
                if (type == NetworkServer.MsgSpawn)
                    Spawn(reader, netId);
                else if (type == NetworkServer.MsgUpdateVars && objects.ContainsKey(netId))
                    foreach (NetworkBehaviour b in objects[netId].gameObject.GetComponents<NetworkBehaviour>())
                        b.OnDeserialize(reader, false);
                else if (type == NetworkServer.MsgSyncList)
                    NetworkBehaviour.Invoke(NetworkBehaviour.syncLists, objects, reader, netId, (int)reader.ReadPackedUInt32());
            }
            if (connection.closed)
                Stop();
        }

        static void Spawn(NetworkReader reader, uint netId)
        {
            string prefabName = reader.ReadString();
            bool isLocalPlayer = reader.ReadBoolean();
            GameObject prefab = manager.spawnPrefabs.Concat(new[] { manager.playerPrefab }).First(p => p.name == prefabName);
            GameObject go = Object.Instantiate(prefab);
            NetworkIdentity identity = go.GetComponent<NetworkIdentity>();
            identity.netId = netId;
            objects[netId] = identity;
            List<NetworkBehaviour> behaviours = go.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours)
                b.OnDeserialize(reader, true);
            if (isLocalPlayer)
                foreach (NetworkBehaviour b in behaviours)
                    b.OnStartLocalPlayer();
        }

        internal static void Stop()
        {
            if (!active)
                return;
            active = false;
            connection.Close();
            foreach (NetworkIdentity identity in objects.Values)
                Object.Destroy(identity.gameObject);
            objects.Clear();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        /// <summary>No match-making service here: always null.</summary>
        public object matchMaker;

        public int numPlayers { get { return NetworkServer.numPlayers; } }

        public bool StartServer()
        {
            NetworkServer.Listen(this);
            return NetworkServer.active;
        }

        public void StartClient() { NetworkClient.Connect(this); }

        public void StopHost()
        {
            NetworkServer.Stop();
            NetworkClient.Stop();
        }

        void Update()
        {
            NetworkServer.Update();
            NetworkClient.Update();
        }
    }

    /// <summary>
    /// Finds a server on this machine: the server sends broadcastData every second to
    /// broadcastAddress (a loopback address) on broadcastPort, and a client listening there hears it
    /// in OnReceivedBroadcast.
    /// </summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        public string broadcastAddress = "127.0.0.1";
        public int broadcastPort = 47777;
        public string broadcastData = "HELLO";
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        UdpClient socket;
        float nextBroadcast;

        public bool Initialize() { return socket == null; }

        public bool StartAsServer()
        {
            IPAddress address = IPAddress.Parse(broadcastAddress);
            if (!IPAddress.IsLoopback(address))
            {
                Debug.LogError("NetworkDiscovery: " + broadcastAddress + " is not a loopback address");
                return false;
            }
            socket = new UdpClient(address.AddressFamily);
            nextBroadcast = Time.time;
            isServer = true;
            return true;
        }

        public bool StartAsClient()
        {
            try { socket = new UdpClient(new IPEndPoint(IPAddress.Parse(broadcastAddress), broadcastPort)); }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery: cannot listen on port " + broadcastPort + ": " + e.Message);
                return false;
            }
            isClient = true;
            return true;
        }

        public void StopBroadcast()
        {
            if (socket != null)
                socket.Close();
            socket = null;
            isServer = isClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        void Update()
        {
            if (isServer && Time.time >= nextBroadcast)
            {
                byte[] data = Encoding.UTF8.GetBytes(broadcastData);
                socket.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(broadcastAddress), broadcastPort));
                nextBroadcast = Time.time + 1f;
            }
            while (isClient && socket != null && socket.Available > 0)
            {
                IPEndPoint from = null;
                byte[] data = socket.Receive(ref from);
                OnReceivedBroadcast(from.Address.ToString(), Encoding.UTF8.GetString(data));
            }
        }
    }
}
