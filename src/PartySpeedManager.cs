/*
 * Scales game speed and bomb size to the number of living players. Start registers this as the
 * static Instance and subscribes to player death and party round events; OnDestroy undoes both.
 * Round start, round end and each death recompute Time.timeScale, while leaving the party resets
 * it to 1. The bomb lookups choose a sprite array or a radius curve by BombSizeType and read it at
 * the living count.
 */
using System.Linq;
using InControl;
using JetBrains.Annotations;
using UnityEngine;

public class PartySpeedManager : MonoBehaviour
{
    public TimeScaleByPlayerCountConfigs TimeScaleByPlayerCountConfig;
    public BombScaleByPlayerCount BombScaleByPlayerCount;

    public static PartySpeedManager Instance { get; set; }

    private void Start()
    {
        Instance = this;
        PlayerController.PlayerDied += PlayerControllerOnPlayerDied;
        PartyManager.RoundStarts += UpdatePartySpeed;
        PartyManager.RoundEnded += PartyManagerOnRoundEnded;
        PartyManager.LeaveParty += PartyManagerOnLeaveParty;
    }

    private void PartyManagerOnLeaveParty()
    {
        Time.timeScale = 1f;
    }

    private void PartyManagerOnRoundEnded(bool partyend, bool draw)
    {
        UpdatePartySpeed();
    }

    private void OnDestroy()
    {
        Instance = null;
        PlayerController.PlayerDied -= PlayerControllerOnPlayerDied;
        PartyManager.RoundStarts -= UpdatePartySpeed;
        PartyManager.RoundEnded -= PartyManagerOnRoundEnded;
        PartyManager.LeaveParty -= PartyManagerOnLeaveParty;
    }

    private void PlayerControllerOnPlayerDied(PlayerController deadplayer, PlayerController killer)
    {
        UpdatePartySpeed();
    }

    public void UpdatePartySpeed()
    {
        // The curve is read at a whole count, so with three living players it returns its value at
        // 3.
        int playerCount = PlayerManager.IngamePlayers.Count(p => !p.IsDead);
        Time.timeScale = TimeScaleByPlayerCountConfig.TimescaleByPlayerCount.Evaluate(playerCount);
    }

    [CanBeNull]
    public Sprite GetBombSprite(BombBehavior bomb)
    {
        int playerCount = PlayerManager.IngamePlayers.Count(p => !p.IsDead);
        // Returns null when GameplayUtils.NotInRange rejects the living count against 1 and
        // MaxPlayerCount.
        if (GameplayUtils.NotInRange(playerCount, 1, PlayerManager.MaxPlayerCount))
        {
            return null;
        }

        switch (bomb.BombSizeType)
        {
            case BombSizeType.Small:
                // The arrays are indexed by the count itself, so one living player reads element
                // 1, not element 0.
                return BombScaleByPlayerCount.SpritesPerPlayerCountSmall[playerCount];
            case BombSizeType.Medium:
                return BombScaleByPlayerCount.SpritesPerPlayerCountMedium[playerCount];
            case BombSizeType.Large:
                return BombScaleByPlayerCount.SpritesPerPlayerCountLarge[playerCount];
            // Any other size type falls back to the medium data, here and in
            // GetBombExplosionRadius.
            default:
                return BombScaleByPlayerCount.SpritesPerPlayerCountMedium[playerCount];
        }
    }

    public float GetBombExplosionRadius(BombBehavior bomb)
    {
        // Unlike the sprite lookup, this has no range check, so a count of 0 is passed to the
        // curve as it is.
        int playerCount = PlayerManager.IngamePlayers.Count(p => !p.IsDead);
        switch (bomb.BombSizeType)
        {
            case BombSizeType.Small:
                return BombScaleByPlayerCount.ExplosionRadiusByPlayerCountCurveSmall.Evaluate(playerCount);
            case BombSizeType.Medium:
                return BombScaleByPlayerCount.ExplosionRadiusByPlayerCountCurveMedium.Evaluate(playerCount);
            case BombSizeType.Large:
                return BombScaleByPlayerCount.ExplosionRadiusByPlayerCountCurveLarge.Evaluate(playerCount);
            default:
                return BombScaleByPlayerCount.ExplosionRadiusByPlayerCountCurveMedium.Evaluate(playerCount);
        }
    }
}
