/// <summary>
/// A leaderboard row holding a player or team descriptor, a mutable score that Reset zeroes, and
/// the descriptor of the last killer.
/// </summary>
public class LeaderBoardItemBase
{
    public LeaderBoardItemBase()
    {
    }

    public LeaderBoardItemBase(IAbstractPlayerDescriptor player)
    {
        Player = player;
    }


    public IAbstractPlayerDescriptor Player { get; protected set; }

    public int Score;
    public PlayerDescriptor Killer { get; set; }

    public void Reset() => Score = 0;
}
