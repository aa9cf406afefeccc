/*
 * Photon callbacks component holding the room name, options, lobby and status display, with a
 * player count shown read-only in the inspector.
 */
using MyBox;
using Photon.Pun;
using UnityEngine;

public class RoomManager : MonoBehaviourPunCallbacks
{
    public string RoomName = "MainRoom";
    public object Options;
    public object TypedLobby;
    public OnlineStatus OnlineStatus;

    [ReadOnly] public int RoomPlayerCount;
}
