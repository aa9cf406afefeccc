using MyBox;
using Photon.Pun;
using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once UnusedType.Global
// ReSharper disable once UnusedMember.Global
public class PlayerController_Network : MonoBehaviour, IPunInstantiateMagicCallback
{
    public PlayerController PlayerController;

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Every sender is registered, the local player included, before the early return below.
        PlayerManager.NetPlayers[info.Sender] = PlayerController;

        // Different handling depending on current scene
        if (info.Sender == PhotonNetwork.LocalPlayer)
        {
            return;

        }

        // Unity null checks; in a scene with neither manager, the player is only registered.
        if (MainMenuManager_Network.Instance)
        {
            // MainMenu scene handling (no spawning, player is already in its cuve object at this moment)
            MainMenuManager_Network.Instance.OnPhotonInstantiate(info, PlayerController);
        }
        else if (SpawnManager.Instance)
        {
            // Arena scene, spawn handling
            SpawnManager.Instance.OnPlayerInstantiated(PlayerController, info.Sender);
        }
    }
}
