/*
 * Bridges Photon room events to the main menu. Players who join, enter or leave are added to or
 * removed from MainMenuManager by their PlayerIndex custom property. Each cuve about to be enabled
 * gets its nickname and, for the local player, a network-instantiated inactive Player. Controllers
 * of remote players arrive through OnPhotonInstantiate and are attached to the cuve whose
 * NetPlayer sent them. Start and OnDestroy set and clear the static Instance and the cuve event
 * handler.
 */
using System.Linq;
using JetBrains.Annotations;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class MainMenuManager_Network : MonoBehaviourPunCallbacks
{
    public MainMenuManager MainMenuManager;
    public Transform InstantiateParent;
    public static MainMenuManager_Network Instance;

    [UsedImplicitly]
    void Start()
    {
        // PlayerController_Network checks Instance to route instantiations here; OnDestroy nulls
        // it, so in other scenes the routing falls through to SpawnManager.
        Instance = this;
        MainMenuManager.BeforeEnableCuve += OnBeforeEnableCuve;
    }

    [UsedImplicitly]
    void OnDestroy()
    {
        Instance = null;
        MainMenuManager.BeforeEnableCuve -= OnBeforeEnableCuve;
    }

    void OnBeforeEnableCuve(PlayerCuve cuve)
    {
        cuve.PlayerName.text = cuve.NetPlayer.NickName;
        // Only the local player's cuve without a controller spawns one; remote cuves receive
        // theirs through OnPhotonInstantiate.
        if (cuve.Player == null && cuve.NetPlayer == PhotonNetwork.LocalPlayer)
        {
            var player = PhotonNetwork.Instantiate("Player", cuve.PlayerPosition.transform.position, Quaternion.identity, InstantiateParent);
            // The Player stays inactive until the menu shows it.
            player.SetActive(false);
            cuve.Player = player.GetComponent<PlayerController>();
        }
    }

    // ReSharper disable once UnusedParameter.Global
    public void OnPhotonInstantiate(PhotonMessageInfo info, PlayerController playerController)
    {
        // A player was instantiated in the main menu, we need to set its parent correctly, because PhotonNetwork was not able to do so.
        playerController.transform.SetParent(InstantiateParent, false);
        playerController.gameObject.SetActive(false);
        // First throws if no cuve has the sender as NetPlayer, so the sender's cuve must already
        // be added when its controller arrives.
        MainMenuManager.Cuves.First(c => c.NetPlayer == info.Sender).Player = playerController;

    }

    [UsedImplicitly]
    public void OnLeaveButtonClick()
    {
        NetworkManager.LeaveRoom();
    }


    [UsedImplicitly]
    public void Reconnect()
    {
        // A connection starts only when none exists, so repeated calls don't reconnect.
        if (PhotonNetwork.IsConnected == false) PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnJoinedRoom()
    {
        LogHelpers.Log($"OnJoinedRoom() {PhotonNetwork.NickName}");
        if (PhotonNetwork.IsMasterClient)
        {
            LogHelpers.Log($"OnJoinedRoom IsMasterClient {PhotonNetwork.IsMasterClient} !");
        }

        // Room players are keyed by actor number, so sorting on the key adds them in join order.
        var sortedPlayers = PhotonNetwork.CurrentRoom.Players.OrderBy(kv => kv.Key).Select(kv => kv.Value);
        foreach (var netPlayer in sortedPlayers)
        {
            // The unboxing cast throws if a player lacks the PlayerIndex property or holds a
            // non-int value there.
            var index = (int) netPlayer.CustomProperties["PlayerIndex"];

            //We need not to add local player for each other players
            if (Equals(netPlayer, PhotonNetwork.LocalPlayer))
            {
                // The local player is added by index only, without its network Player.
                MainMenuManager.AddPlayer(index);
            }
            else
            {
                MainMenuManager.AddPlayer(netPlayer, index);
            }
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        LogHelpers.Log("OnPlayerEnteredRoom() " + newPlayer.NickName);
        if (PhotonNetwork.IsMasterClient)
        {
            LogHelpers.Log($"OnPlayerEnteredRoom IsMasterClient {PhotonNetwork.IsMasterClient}");
        }

        var index = (int) newPlayer.CustomProperties["PlayerIndex"];
        MainMenuManager.AddPlayer(newPlayer, index);
    }

    public override void OnPlayerLeftRoom(Player leavingPlayer)
    {
        Debug.LogFormat("OnPlayerLeftRoom() {0}", leavingPlayer.NickName);
        if (PhotonNetwork.IsMasterClient)
        {
            Debug.LogFormat("OnPlayerLeftRoom IsMasterClient {0}", PhotonNetwork.IsMasterClient);
        }

        // Removal differs for the local player, matching how OnJoinedRoom added it.
        if (Equals(leavingPlayer, PhotonNetwork.LocalPlayer))
        {
            MainMenuManager.RemovePlayer();
        }
        else
        {
            MainMenuManager.RemovePlayer(leavingPlayer);
        }

        // Also drops the leaver's controller from the network player map that
        // PlayerController_Network fills.
        PlayerManager.NetPlayers.Remove(leavingPlayer);
    }

    public override void OnLeftRoom() // When I left the room, invoked for myself
    {
        // After leaving, every cuve and the whole network player map are cleared.
        MainMenuManager.RemoveAllPlayers();
        PlayerManager.NetPlayers.Clear();
    }
}
