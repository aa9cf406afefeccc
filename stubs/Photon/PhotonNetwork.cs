// Stand-in for Photon PUN 2 (a game server): plain, in-process; not Photon's code.
// Offline by default: InRoom and IsConnected are false and the local player acts as master client (as PUN's offline
// mode lets it). There is one process, so "the network" is this client plus remote players the host pretends.
//
// Host/test API (not in PUN):
//   PhotonNetwork.RegisterPrefab(string name, GameObject prefab)          prefab made by PhotonNetwork.Instantiate(name, ...)
//   PhotonNetwork.JoinLocalRoom(string localNickName, Hashtable localProperties = null, string roomName = "LocalRoom", int? seed = null)
//       creates the room (CustomProperties["Seed"] = seed or a random int), the local player joins as ActorNumber 1 and
//       master client; raises OnJoinedRoom on every enabled MonoBehaviourPunCallbacks.
//   PhotonNetwork.AddRemotePlayer(string nickName, Hashtable props = null) -> Player     raises OnPlayerEnteredRoom
//   PhotonNetwork.RemoveRemotePlayer(Player player)       raises OnPlayerLeftRoom (and OnMasterClientSwitched when the
//       master leaves), then destroys what that player instantiated through PhotonNetwork (PUN's auto clean-up)
//   PhotonNetwork.SetMasterClient(Player player)          raises OnMasterClientSwitched
//   PhotonNetwork.InstantiateAs(Player sender, string prefabName, Vector3 position, Quaternion rotation, Transform parent = null, object[] data = null)
//       what a remote player's PhotonNetwork.Instantiate makes here (OnPhotonInstantiate gets Sender = sender)
//   PhotonNetwork.RpcFrom(Player sender, PhotonView view, string methodName, RpcTarget target, params object[] parameters)
//       an RPC received from a remote player
//   PhotonNetwork.RpcLog                                  every RPC sent or received: "viewId method target sender"
//   PhotonNetwork.Reset()                                 back to the first state (offline, no room, no prefabs, empty log)
// LeaveRoom() raises OnLeftRoom and destroys every object instantiated through PhotonNetwork (as PUN does on leaving).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected
    }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    /// <summary>Marks a method that PhotonView.RPC may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public struct PhotonMessageInfo
    {
        public PhotonMessageInfo(Player sender, double sentServerTime, PhotonView view)
        {
            Sender = sender;
            SentServerTime = sentServerTime;
            photonView = view;
        }

        public Player Sender { get; }

        public PhotonView photonView { get; }

        public double SentServerTime { get; }

        public override string ToString() => $"[PhotonMessageInfo: Sender='{Sender}' Senttime={SentServerTime}]";
    }

    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }

    public static class PhotonNetwork
    {
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly List<MonoBehaviourPunCallbacks> s_callbackTargets = new List<MonoBehaviourPunCallbacks>();
        private static readonly List<(GameObject gameObject, Player owner)> s_instantiated = new List<(GameObject, Player)>();
        private static readonly Player s_localPlayer = new Player(-1, "", true);
        private static Room s_room;
        private static bool s_connected;
        private static int s_nextActorNumber = 1;
        private static int s_nextViewId = 1001;

        /// <summary>Host/test API: every RPC sent or received, as "viewId method target sender".</summary>
        public static List<string> RpcLog { get; } = new List<string>();

        public static Player LocalPlayer => s_localPlayer;

        public static string NickName
        {
            get => s_localPlayer.NickName;
            set => s_localPlayer.NickName = value;
        }

        public static bool IsConnected => s_connected;

        public static bool InRoom => s_room != null;

        public static Room CurrentRoom => s_room;

        public static bool IsMasterClient => !InRoom || s_room.MasterClientId == s_localPlayer.ActorNumber;

        public static ClientState NetworkClientState { get; private set; } = ClientState.PeerCreated;

        public static int CountOfPlayers => InRoom ? s_room.PlayerCount : s_connected ? 1 : 0;

        public static int CountOfRooms => InRoom ? 1 : 0;

        public static int CountOfPlayersInRooms => InRoom ? s_room.PlayerCount : 0;

        /// <summary>Connects to the (in-process) master server; raises OnConnectedToMaster.</summary>
        public static bool ConnectUsingSettings()
        {
            if (s_connected)
            {
                return false;
            }
            s_connected = true;
            NetworkClientState = ClientState.ConnectedToMasterServer;
            Raise(target => target.OnConnectedToMaster());
            return true;
        }

        /// <summary>Host/test API: the local client creates and joins a room, as its first player and master client.</summary>
        public static void JoinLocalRoom(string localNickName, Hashtable localProperties = null, string roomName = "LocalRoom", int? seed = null)
        {
            if (InRoom)
            {
                throw new InvalidOperationException("PhotonNetwork: already in a room.");
            }
            s_connected = true;
            s_room = new Room(roomName);
            s_room.CustomProperties["Seed"] = seed ?? new System.Random().Next();
            s_nextActorNumber = 1;
            s_localPlayer.ActorNumber = s_nextActorNumber++;
            s_localPlayer.NickName = localNickName;
            s_localPlayer.SetCustomProperties(localProperties);
            s_room.Players[s_localPlayer.ActorNumber] = s_localPlayer;
            s_room.MasterClientId = s_localPlayer.ActorNumber;
            NetworkClientState = ClientState.Joined;
            Raise(target => target.OnJoinedRoom());
        }

        /// <summary>Host/test API: a remote player joins the room.</summary>
        public static Player AddRemotePlayer(string nickName, Hashtable props = null)
        {
            RequireRoom();
            var player = new Player(s_nextActorNumber++, nickName, false);
            player.SetCustomProperties(props);
            s_room.Players[player.ActorNumber] = player;
            Raise(target => target.OnPlayerEnteredRoom(player));
            return player;
        }

        /// <summary>Host/test API: a remote player leaves the room; what it instantiated is destroyed.</summary>
        public static void RemoveRemotePlayer(Player player)
        {
            RequireRoom();
            if (player == null || player.IsLocal || !s_room.Players.Remove(player.ActorNumber))
            {
                throw new ArgumentException($"PhotonNetwork: {player} is not a remote player of the room.");
            }
            bool wasMaster = s_room.MasterClientId == player.ActorNumber;
            if (wasMaster)
            {
                s_room.MasterClientId = s_room.Players.Keys.Min();
            }
            Raise(target => target.OnPlayerLeftRoom(player));
            if (wasMaster)
            {
                Player master = s_room.GetPlayer(s_room.MasterClientId);
                Raise(target => target.OnMasterClientSwitched(master));
            }
            DestroyInstantiated(owner => owner == player);
        }

        /// <summary>Makes another player of the room its master client.</summary>
        public static bool SetMasterClient(Player masterClientPlayer)
        {
            RequireRoom();
            if (masterClientPlayer == null || s_room.GetPlayer(masterClientPlayer.ActorNumber) != masterClientPlayer)
            {
                return false;
            }
            s_room.MasterClientId = masterClientPlayer.ActorNumber;
            Raise(target => target.OnMasterClientSwitched(masterClientPlayer));
            return true;
        }

        /// <summary>Leaves the room: networked objects are destroyed, then OnLeftRoom is raised.</summary>
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom)
            {
                return false;
            }
            DestroyInstantiated(owner => true);
            s_room = null;
            s_localPlayer.ActorNumber = -1;
            NetworkClientState = ClientState.ConnectedToMasterServer;
            Raise(target => target.OnLeftRoom());
            return true;
        }

        /// <summary>Host/test API: back to the first state (offline, no room, no prefabs, empty log).</summary>
        public static void Reset()
        {
            s_room = null;
            s_connected = false;
            s_localPlayer.ActorNumber = -1;
            s_localPlayer.NickName = "";
            s_localPlayer.CustomProperties = new Hashtable();
            s_prefabs.Clear();
            s_instantiated.Clear();
            RpcLog.Clear();
            NetworkClientState = ClientState.PeerCreated;
        }

        /// <summary>Host/test API: the prefab that Instantiate(<paramref name="name"/>, ...) copies.</summary>
        public static void RegisterPrefab(string name, GameObject prefab)
        {
            s_prefabs[name] = prefab ?? throw new ArgumentNullException(nameof(prefab));
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) =>
            InstantiateAs(s_localPlayer, prefabName, position, rotation, null, data);

        /// <summary>The project's modified overload: the copy is made under <paramref name="parent"/>.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, Transform parent) =>
            InstantiateAs(s_localPlayer, prefabName, position, rotation, parent, null);

        /// <summary>
        /// Host/test API (the local player's Instantiate goes through it too): copies the registered prefab, gives its
        /// PhotonViews new ViewIDs owned by <paramref name="sender"/>, activates it (Awake/OnEnable run after the IDs are
        /// set, as with PUN's prefab pool), then calls OnPhotonInstantiate on its IPunInstantiateMagicCallback components.
        /// </summary>
        public static GameObject InstantiateAs(Player sender, string prefabName, Vector3 position, Quaternion rotation, Transform parent = null, object[] data = null)
        {
            if (!s_prefabs.TryGetValue(prefabName, out GameObject prefab) || prefab == null)
            {
                Debug.LogError($"PhotonNetwork: failed to Instantiate prefab '{prefabName}': it is not registered.");
                return null;
            }
            GameObject copy;
            PhotonView rootView;
            using (EngineRuntime.BeginBuild())
            {
                copy = parent != null ? Object.Instantiate(prefab, position, rotation, parent) : Object.Instantiate(prefab, position, rotation);
                foreach (PhotonView view in copy.GetComponentsInChildren<PhotonView>(true))
                {
                    view.ViewID = AllocateViewId();
                    view.Owner = sender;
                    view.InstantiationData = data;
                }
                rootView = copy.GetComponent<PhotonView>();
                copy.SetActive(true);
            }
            s_instantiated.Add((copy, sender));
            var info = new PhotonMessageInfo(sender, Time.realtimeSinceStartup, rootView);
            foreach (IPunInstantiateMagicCallback callback in copy.GetComponents<IPunInstantiateMagicCallback>())
            {
                callback.OnPhotonInstantiate(info);
            }
            return copy;
        }

        /// <summary>Host/test API: an RPC that a remote player sent to <paramref name="view"/>.</summary>
        public static void RpcFrom(Player sender, PhotonView view, string methodName, RpcTarget target, params object[] parameters) =>
            ExecuteRpc(view, methodName, target, sender, parameters);

        internal static void ExecuteRpc(PhotonView view, string methodName, RpcTarget target, Player sender, object[] parameters)
        {
            parameters ??= Array.Empty<object>();
            RpcLog.Add($"{view.ViewID} {methodName} {target} {sender}");
            bool runsHere = target switch
            {
                RpcTarget.Others or RpcTarget.OthersBuffered => !sender.IsLocal,
                RpcTarget.MasterClient => IsMasterClient,
                _ => true
            };
            if (!runsHere)
            {
                return;
            }
            var info = new PhotonMessageInfo(sender, Time.realtimeSinceStartup, view);
            bool found = false;
            foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindRpcMethod(behaviour.GetType(), methodName, parameters, out bool wantsInfo);
                if (method == null)
                {
                    continue;
                }
                found = true;
                object[] args = wantsInfo ? parameters.Append(info).ToArray() : parameters;
                try
                {
                    method.Invoke(behaviour, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            if (!found)
            {
                Debug.LogError($"PhotonView with ID {view.ViewID} has no [PunRPC] method '{methodName}' taking {parameters.Length} argument(s).");
            }
        }

        private static MethodInfo FindRpcMethod(Type type, string name, object[] parameters, out bool wantsInfo)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name != name || !method.IsDefined(typeof(PunRPC), true))
                    {
                        continue;
                    }
                    ParameterInfo[] declared = method.GetParameters();
                    wantsInfo = declared.Length == parameters.Length + 1 && declared[^1].ParameterType == typeof(PhotonMessageInfo);
                    if ((declared.Length == parameters.Length || wantsInfo) && ArgumentsFit(declared, parameters))
                    {
                        return method;
                    }
                }
            }
            wantsInfo = false;
            return null;
        }

        private static bool ArgumentsFit(ParameterInfo[] declared, object[] parameters)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = declared[i].ParameterType;
                bool fits = parameters[i] == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(parameters[i]);
                if (!fits)
                {
                    return false;
                }
            }
            return true;
        }

        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            if (!s_callbackTargets.Contains(target))
            {
                s_callbackTargets.Add(target);
            }
        }

        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) => s_callbackTargets.Remove(target);

        private static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            s_callbackTargets.RemoveAll(target => target == null);
            foreach (MonoBehaviourPunCallbacks target in s_callbackTargets.ToArray())
            {
                if (target != null && target.isActiveAndEnabled)
                {
                    callback(target);
                }
            }
        }

        private static void RequireRoom()
        {
            if (!InRoom)
            {
                throw new InvalidOperationException("PhotonNetwork: not in a room (call JoinLocalRoom first).");
            }
        }

        private static int AllocateViewId()
        {
            while (PhotonView.Find(s_nextViewId) != null)
            {
                s_nextViewId++;
            }
            return s_nextViewId++;
        }

        private static void DestroyInstantiated(Func<Player, bool> ownedBy)
        {
            foreach ((GameObject gameObject, Player owner) in s_instantiated.Where(entry => ownedBy(entry.owner)).ToArray())
            {
                s_instantiated.Remove((gameObject, owner));
                if (gameObject != null)
                {
                    Object.Destroy(gameObject);
                }
            }
        }
    }
}
