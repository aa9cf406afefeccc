/*
 * Shows one skull image per death during a round, filling DeathImages in order and tinting each
 * with the dead player's HUD skull colour. It subscribes to static party and player events in
 * Start and unsubscribes in OnDestroy. A round start clears the skulls and shows the canvas, a
 * round end hides it, and leaving or ending a party clears the skulls.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathCounter : MonoBehaviour
{
    public Image[] DeathImages;
    public Canvas Canvas;
    private int _deathIndex;


    private void Start()
    {
        PartyManager.RoundStarts += OnRoundStart;
        PartyManager.RoundEnded += OnRoundEnded;
        PlayerController.PlayerDied += OnPlayerDied;
        PartyManager.LeaveParty += ClearDeathImages;
        PartyManager.PartyEnds += OnPartyEnd;
    }

    private void OnRoundStart()
    {
        ClearDeathImages();
        Canvas.enabled = true;
    }

    private void OnRoundEnded(bool partyEnd, bool draw)
    {
        Canvas.enabled = false;
    }

    private void OnDestroy()
    {
        PartyManager.RoundStarts -= OnRoundStart;
        PartyManager.RoundEnded -= OnRoundEnded;
        PlayerController.PlayerDied -= OnPlayerDied;
        PartyManager.LeaveParty -= ClearDeathImages;
        PartyManager.PartyEnds -= OnPartyEnd;
    }

    private void ClearDeathImages()
    {
        DeathImages.Foreach(di => di.gameObject.SetActive(false));
        _deathIndex = 0;
    }

    private void OnPartyEnd(PlayerDescriptor[] players, PlayerDescriptor[] winners) => ClearDeathImages();

    private void OnPlayerDied(PlayerController deadPlayer, PlayerController killer)
    {
        // _deathIndex only resets when the skulls are cleared, so DeathImages needs at least as
        // many entries as there are deaths in one round.
        DeathImages[_deathIndex].gameObject.SetActive(true);
        DeathImages[_deathIndex].color = deadPlayer.PlayerDescriptor.PlayerCustomization.UI.HUDSkullColor;
        _deathIndex++;
    }
}
