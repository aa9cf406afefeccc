/*
 * Maps a GameModeEnum value to a new mode built from the matching section of the global gameplay
 * config; team death match also receives teams derived from the current players.
 */
using JetBrains.Annotations;

public static class GameModeFactory
{
    private static GameplayGlobalsConfig GppConfig => GameplayConfigManager.Config;

    public static GameModeBase GetGameMode([NotNull] PartyManager partyManager, GameModeEnum gameModeEnum)
    {
        switch (gameModeEnum)
        {
            case GameModeEnum.DeathMatch:
                return new DeathMatch(GppConfig.DeathMatchConfig);
           
            case GameModeEnum.TeamDeathMatch:
                return new TeamDeathMatch(GppConfig.TeamDeathMatchConfig, TeamDeathMatch.GetTeamsFromPlayers());
            
            case GameModeEnum.LastManStanding:
                return new LastManStanding(GppConfig.LastManStandingConfig);
        }

        // Any other enum value yields null.
        return null;
    }
}
