/*
 * Resets the shared game configuration to its defaults whenever this menu starts.
 */
using Photon.Pun;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    private void Start()
    {
        MainMenuManager.ResetGameConfig();
    }
}
