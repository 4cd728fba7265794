// Stand-in for Netcode for GameObjects (not the real package): one process, no wire. A host is server
// and client 0; a client is client 1 only; remote clients on a host come from the start's `peer join`.
// RPC attributes are markers: the methods run in place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnServerStarted;
        /// <summary>
        /// Here a client can read this too, and it holds only client 1; Netcode throws when a
        /// client reads ConnectedClients.
        /// </summary>
        public readonly Dictionary<ulong, NetworkClient> ConnectedClients = new Dictionary<ulong, NetworkClient>();
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public ulong LocalClientId { get; private set; }
        public NetworkClient LocalClient => ConnectedClients.TryGetValue(LocalClientId, out var c) ? c : null;
        ulong nextClientId = 1;

        void Awake() => Singleton = this;

        public bool StartHost()
        {
            if (!CanStart() || !NetworkConfig.NetworkTransport.StartServer())
                return false;
            IsServer = IsClient = true;
            LocalClientId = 0;
            OnServerStarted?.Invoke();
            SpawnSceneObjects();
            Connect(0);
            return true;
        }

        public bool StartClient()
        {
            if (!CanStart())
                return false;
            if (!NetworkConfig.NetworkTransport.StartClient())
            {
                Debug.Log("[Netcode] Client failed to connect through " + NetworkConfig.NetworkTransport.GetType().Name);
                return false;
            }
            IsClient = true;
            LocalClientId = 1;
            SpawnSceneObjects();
            // A client always takes id 1 here; in Netcode the server hands out client ids as
            // clients connect.
            Connect(1);
            return true;
        }

        bool CanStart()
        {
            if (IsServer || IsClient)
                Debug.Log("[Netcode] Cannot start: a host, server or client is already running");
            return !IsServer && !IsClient;
        }

        void SpawnSceneObjects()
        {
            foreach (var no in FindObjectsOfType<NetworkObject>().Where(n => !n.IsSpawned))
            {
                no.inScene = true;
                no.Spawn();
            }
        }

        void Connect(ulong clientId)
        {
            // A null PlayerPrefab throws here, whereas Netcode connects the client without a
            // player object.
            var prefab = NetworkConfig.PlayerPrefab;
            var player = Instantiate(prefab, prefab.transform.position, prefab.transform.rotation).GetComponent<NetworkObject>();
            player.IsPlayerObject = true;
            player.SpawnWithOwnership(clientId);
            ConnectedClients[clientId] = new NetworkClient { ClientId = clientId, PlayerObject = player };
            OnClientConnectedCallback?.Invoke(clientId);
        }

        /// <summary>The start's `peer join`: a remote client connects to this host.</summary>
        public ulong AcceptRemoteClient()
        {
            ulong id = nextClientId++;
            Connect(id);
            return id;
        }

        public void DisconnectClient(ulong clientId)
        {
            if (!ConnectedClients.Remove(clientId, out var client))
                return;
            Destroy(client.PlayerObject.gameObject);
            OnClientDisconnectCallback?.Invoke(clientId);
        }

        public void Shutdown()
        {
            foreach (var no in FindObjectsOfType<NetworkObject>().Where(n => n.IsSpawned))
            {
                no.IsSpawned = false;
                if (!no.inScene)
                    Destroy(no.gameObject);
            }
            ConnectedClients.Clear();
            IsServer = IsClient = false;
        }
    }

    [Serializable]
    public class NetworkConfig
    {
        public NetworkTransport NetworkTransport;
        public GameObject PlayerPrefab;
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public abstract class NetworkTransport : MonoBehaviour
    {
        public abstract ulong GetCurrentRtt(ulong clientId);
        /// <summary>
        /// The base transport reports success at once, and UnityTransport here does not override
        /// it, so nothing is bound or dialled; the real transport opens a socket and can fail to
        /// start.
        /// </summary>
        internal virtual bool StartServer() => true;
        internal virtual bool StartClient() => true;
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; internal set; }
        public bool IsPlayerObject { get; internal set; }
        public bool IsSpawned { get; internal set; }
        internal bool inScene;

        /// <summary>
        /// destroyWithScene is ignored here; in Netcode it decides whether the object goes away
        /// with its scene.
        /// </summary>
        public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(0);

        public void SpawnWithOwnership(ulong clientId)
        {
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (var nb in GetComponentsInChildren<NetworkBehaviour>(true))
                nb.OnNetworkSpawn();
        }

        void OnDestroy() => IsSpawned = false;
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        static NetworkManager Manager => NetworkManager.Singleton;
        public bool IsServer => Manager != null && Manager.IsServer;

        public NetworkObject NetworkObject
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<NetworkObject>() is NetworkObject no)
                        return no;
                return null;
            }
        }

        public ulong OwnerClientId => NetworkObject?.OwnerClientId ?? 0;
        public bool IsOwner => NetworkObject is NetworkObject no && no.IsSpawned && Manager != null && no.OwnerClientId == Manager.LocalClientId;
        public bool IsLocalPlayer => IsOwner && NetworkObject.IsPlayerObject;

        public virtual void OnNetworkSpawn() { }
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    [Serializable]
    public class NetworkVariable<T>
    {
        [SerializeField] T m_InternalValue;
        public NetworkVariableReadPermission ReadPerm;
        public NetworkVariableWritePermission WritePerm;
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;

        public NetworkVariable() { }

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            m_InternalValue = value;
            ReadPerm = readPerm;
            WritePerm = writePerm;
        }

        public T Value
        {
            get => m_InternalValue;
            // No WritePerm or server check is made here, so any side can set the value and the
            // callback runs at once; Netcode rejects a write from a client that lacks permission.
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_InternalValue, value))
                    return;
                T previous = m_InternalValue;
                m_InternalValue = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    /// <summary>A synced list: each value written goes through its NetworkSerialize and is read back, as a send would.</summary>
    public class NetworkList<T> : IEnumerable<T> where T : unmanaged, IEquatable<T>
    {
        readonly List<T> items = new List<T>();

        public int Count => items.Count;
        public T this[int index] { get => items[index]; set => items[index] = Send(value); }
        public void Add(T item) => items.Add(Send(item));
        public bool Remove(T item) => items.Remove(item);
        public int IndexOf(T item) => items.IndexOf(item);
        public IEnumerator<T> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        static T Send(T value)
        {
            if (value is not INetworkSerializable)
                return value;
            var stream = new MemoryStream();
            var writer = new BufferStream(new BinaryWriter(stream), null);
            ((INetworkSerializable)value).NetworkSerialize(new BufferSerializer<BufferStream>(writer));
            stream.Position = 0;
            object received = default(T);
            ((INetworkSerializable)received).NetworkSerialize(new BufferSerializer<BufferStream>(new BufferStream(null, new BinaryReader(stream))));
            return (T)received;
        }
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public interface IReaderWriter
    {
        void SerializeValue(ref int value);
        void SerializeValue(ref float value);
    }

    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        readonly TReaderWriter implementation;
        public BufferSerializer(TReaderWriter implementation) => this.implementation = implementation;
        public void SerializeValue(ref int value) => implementation.SerializeValue(ref value);
        public void SerializeValue(ref float value) => implementation.SerializeValue(ref value);
    }

    public sealed class BufferStream : IReaderWriter
    {
        readonly BinaryWriter writer;
        readonly BinaryReader reader;
        public BufferStream(BinaryWriter writer, BinaryReader reader) { this.writer = writer; this.reader = reader; }
        public bool IsReader => reader != null;
        public void SerializeValue(ref int value) { if (IsReader) value = reader.ReadInt32(); else writer.Write(value); }
        public void SerializeValue(ref float value) { if (IsReader) value = reader.ReadSingle(); else writer.Write(value); }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
}

namespace Unity.Netcode.Components
{
    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator Animator;
        public void SetTrigger(string triggerName) => (Animator ?? GetComponent<Animator>()).SetTrigger(triggerName);
    }

    public class NetworkRigidbody : NetworkBehaviour { }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }

        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1", Port = 7777 };

        /// <summary>
        /// listenAddress is ignored here; the real transport listens on it when acting as server.
        /// </summary>
        public void SetConnectionData(string ipv4Address, ushort port, string listenAddress = null)
        {
            ConnectionData = new ConnectionAddressData { Address = ipv4Address, Port = port };
        }

        /// <summary>
        /// Always 0 here, with no round trip measured.
        /// </summary>
        public override ulong GetCurrentRtt(ulong clientId) => 0;
    }
}
