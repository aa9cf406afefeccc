// Stand-in for Photon Realtime's room model (Player, RoomInfo, Room) and ExitGames' Hashtable, as used by PUN 2:
// plain, in-process; not Photon's code. Rooms and players are made by PhotonNetwork (see PhotonNetwork.cs).
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: a dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }

        /// <summary>Merges <paramref name="changes"/> in: a null value removes its key (Photon's rule for properties).</summary>
        internal void Merge(Hashtable changes)
        {
            if (changes == null)
            {
                return;
            }
            foreach (KeyValuePair<object, object> pair in changes)
            {
                if (pair.Value == null)
                {
                    Remove(pair.Key);
                }
                else
                {
                    base[pair.Key] = pair.Value;
                }
            }
        }
    }
}

namespace Photon.Realtime
{
    /// <summary>A client in the room (or the local client before it joins one: ActorNumber -1).</summary>
    public class Player
    {
        internal Player(int actorNumber, string nickName, bool isLocal)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            IsLocal = isLocal;
        }

        public int ActorNumber { get; internal set; }

        public string NickName { get; set; }

        public bool IsLocal { get; }

        public Hashtable CustomProperties { get; set; } = new Hashtable();

        /// <summary>Merges the given properties (a null value removes a key).</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties ??= new Hashtable();
            CustomProperties.Merge(propertiesToSet);
            return true;
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class RoomInfo
    {
        protected RoomInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Hashtable CustomProperties { get; } = new Hashtable();
    }

    /// <summary>The room the client is in: players by ActorNumber, master client, room properties.</summary>
    public class Room : RoomInfo
    {
        private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

        internal Room(string name) : base(name)
        {
        }

        public Dictionary<int, Player> Players => _players;

        public byte PlayerCount => (byte)_players.Count;

        public int MasterClientId { get; internal set; }

        public Player GetPlayer(int actorNumber) => _players.TryGetValue(actorNumber, out Player player) ? player : null;

        public override string ToString() => $"Room '{Name}' ({PlayerCount} player(s), master #{MasterClientId})";
    }
}
