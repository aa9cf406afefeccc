/*
 * Links a bomb created over the network to players. When it is enabled, a bomb without an owner
 * gets the first remote player's controller as its owner. When Photon creates it for a remote
 * sender, it gets the default bomb model and is added to that sender's throwing inventory.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;

public class Bomb_Network : MonoBehaviour, IPunInstantiateMagicCallback
{
    public BombBehavior BombBehavior;

    private void OnEnable()
    {
        if (BombBehavior.Owner == null)
        {
            // Takes the first non-null player whose network player is not the local one, and
            // leaves the owner null if there is no such player.
            BombBehavior.Owner = PlayerManager.Players.FirstOrDefault(p => p != null && p.NetPlayer != PhotonNetwork.LocalPlayer)?.PlayerController;
        }
    }

    public GameplayGlobalsConfig GppConfig => GameplayConfigManager.Config;

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Bombs spawned by the local client skip this step, so only copies sent by another player
        // are registered to that player.
        if (info.Sender != PhotonNetwork.LocalPlayer )
        {
            var player = PlayerManager.NetPlayers[info.Sender];

            BombBehavior.Model = GppConfig.DefaultBombConfig.DefaultBomb;

            player.PlayerBombThrowing.AddBomb(BombBehavior);
        }

    }
}
