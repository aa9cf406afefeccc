/// <summary>
/// Three game modes: deathmatch, team deathmatch and last man standing, with DeathMatch as zero.
/// </summary>
public enum GameModeEnum
{
    DeathMatch,
    TeamDeathMatch,
    LastManStanding
}
