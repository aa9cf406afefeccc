/// <summary>
/// Leaderboard entry whose player is the given team's descriptor.
/// </summary>
public class TeamDeathMathLeaderBoardItem : LeaderBoardItemBase
{
    public TeamDeathMathLeaderBoardItem(Team team)
    {
        Player = team.TeamDescriptor;
    }
}
