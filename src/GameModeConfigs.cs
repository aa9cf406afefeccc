/*
 * Game mode settings assets that share a base with a player count and an end-round prefab. The
 * inspector's OnValidate clamps the values: the base keeps PlayerCount between 1 and
 * PlayerManager.MaxPlayerCount, and both death match variants clamp DeathCount to 1..100, so 0
 * becomes 1 and 250 becomes 100.
 */
using MyBox;
using UnityEngine;

/// <summary>
/// A concrete mode with no settings beyond the common ones.
/// </summary>
public class EmptyGameModeConfig : GameModeConfig
{

}

/// <summary>
/// Note: base class of GameModeConfigs - not recommended to implement/duplicate for other GameModes
/// </summary>
public abstract class GameModeConfig : ScriptableObject
{
    [Header("Common")]
    public int PlayerCount = 2; // min 1; max 8

    public GameObject EndRoundPrefab;

    /// <summary>
    /// Overrides must call base so that the player count clamp still runs, as the death match
    /// configs do.
    /// </summary>
    protected virtual void OnValidate()
    {
        PlayerCount = Mathf.Clamp(PlayerCount, 1, PlayerManager.MaxPlayerCount);
    }
}

public class DeathMatchConfig : GameModeConfig
{
    [Header("DeathMatch Specific")]
    [Tooltip("Death count to get to win a party.")]
    public int DeathCount = 3;

    [Tooltip("If true, suicided players will loose 1 point.")]
    public bool SuicideEnabled;

    [ConditionalField(nameof(SuicideEnabled), true)]
    public bool NegativePointsEnabled;

    protected override void OnValidate()
    {
        base.OnValidate();

        DeathCount = Mathf.Clamp(DeathCount, 1, 100);
    }
}

public class LastManStandingConfig : GameModeConfig
{
    /// <summary>
    /// Unlike the death match modes, this DeathCount is not clamped, because this class has no
    /// OnValidate override.
    /// </summary>
    [Header("LastManStanding Specific")]
    [Tooltip("Won rounds to win a party.")]
    public int DeathCount = 3;
}

public class TeamDeathMatchConfig : GameModeConfig
{
    [Header("DeathMatch Specific")]
    [Tooltip("Death count to get to win a party.")]
    public int DeathCount = 3;

    public bool TeamKillEnabled;

    [Tooltip("If true, suicided players will loose 1 point.")]
    public bool SuicideEnabled;

    [ConditionalField(nameof(SuicideEnabled), true)]
    public bool NegativePointsEnabled;

    protected override void OnValidate()
    {
        base.OnValidate();

        DeathCount = Mathf.Clamp(DeathCount, 1, 100);
    }
}
