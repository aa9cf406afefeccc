/*
 * Treats the Text's initial content as a template. Once a second, it fills placeholders {0} to {4}
 * with Photon's total players, rooms, players in rooms, client state and current room size.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Auto-updating the PhotonNetwork statistics
/// </summary>
public class OnlineStatus : MonoBehaviour
{
    public Text Text;

    private string _startText;

    /// <summary>
    /// One cached wait object is reused by every loop iteration.
    /// </summary>
    private readonly WaitForSeconds UpdateDelay = Yielders.Get(1f);

    void Awake()
    {
        // The template must be captured before the first UpdateInfo overwrites the text; each
        // update rebuilds the text from this saved copy, so the placeholders are never lost.
        _startText = Text.text;
        UpdateInfo();
    }

    void Start()
    {
        StartCoroutine(UpdateInfoCoroutine());
    }

    IEnumerator UpdateInfoCoroutine()
    {
        while (true)
        {
            UpdateInfo();
            yield return UpdateDelay;
        }
        // ReSharper disable once IteratorNeverReturns
    }

    public void UpdateInfo()
    {
        Text.text = GetInfo();
    }

    string GetInfo()
    {
        var newText = _startText;
        newText = newText.Replace("{0}", PhotonNetwork.CountOfPlayers.ToString());
        newText = newText.Replace("{1}", PhotonNetwork.CountOfRooms.ToString());
        newText = newText.Replace("{2}", PhotonNetwork.CountOfPlayersInRooms.ToString());
        newText = newText.Replace("{3}", PhotonNetwork.NetworkClientState.ToString());
        if (PhotonNetwork.CurrentRoom != null)
        {
            newText = newText.Replace("{4}", PhotonNetwork.CurrentRoom.PlayerCount.ToString());
        }
        else
        {
            // Outside a room, the room size placeholder shows 0.
            newText = newText.Replace("{4}", "0");
        }
        return newText;
    }
}
