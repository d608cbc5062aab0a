// Stand-in for Unity Netcode (not rebuilt): one NetworkManager that is host or client, the network
// prefabs it knows by hash, and the objects spawned through it.
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton;
        public bool IsServer;
        public readonly NetworkPrefabHandler PrefabHandler = new();
        public readonly List<NetworkObject> SpawnedObjects = new();

        void Awake() => SetSingleton();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSingleton() => Singleton = this;

        public void StartHost() => IsServer = true;
        public void StartClient() => IsServer = false;
    }

    public class NetworkPrefabHandler
    {
        public readonly Dictionary<uint, GameObject> Prefabs = new();
        public void AddNetworkPrefab(GameObject prefab) => Prefabs[prefab.GetComponent<NetworkObject>().GlobalObjectIdHash] = prefab;
    }

    public class NetworkObject : MonoBehaviour
    {
        internal uint GlobalObjectIdHash;
        public void Spawn(bool destroyWithScene = false) => NetworkManager.Singleton.SpawnedObjects.Add(this);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => NetworkManager.Singleton?.IsServer ?? false;
    }
}
