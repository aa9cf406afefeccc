/*
 * Static networking helpers: scene loading and room leaving forward to Unity and Photon, while
 * Instantiate returns null, IsOnlineAndSlave is always false, and WaitForPlayers calls its
 * callback at once, ignoring the method name.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Super class
/// </summary>
public class NetworkManager : MonoBehaviour
{
    public static bool IsOnlineAndSlave => false;

    internal static void LoadScene(SceneReference onlineSceneNameToLoad)
    {
        SceneManager.LoadScene(onlineSceneNameToLoad);
    }

    internal static void LeaveRoom()
    {
        Photon.Pun.PhotonNetwork.LeaveRoom();
    }

    internal static GameObject Instantiate(string prefabName, Vector3 spawnPos, Quaternion rotation)
    {
        return null;
    }

    internal static void WaitForPlayers(Action spawnPlayers, string methodName)
    {
        spawnPlayers();
    }
}
