/*
 * Scores a free-for-all round: killing another player adds a point to the killer's leaderboard
 * entry, and a suicide may take one away. Every counted death records its killer and pushes the
 * non-null entries through LeaderBoardChanged. Deaths count only between the party's scoring start
 * and scoring end.
 */
using System.Linq;
using JetBrains.Annotations;

public class DeathMatch : DeathBasedGameMode
{
    /// <summary>
    /// One slot per possible player, indexed by PlayerIndex; slots stay null for players absent
    /// when Initialize ran.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    private DeathMathLeaderBoardItem[] _leaderBoard = new DeathMathLeaderBoardItem[PlayerManager.MaxPlayerCount];

    public DeathMatch([NotNull] DeathMatchConfig config) : base(config)
    {
        Initialize();
    }

    /// <summary>
    /// For linters
    /// </summary>
    public DeathMatchConfig Config => (DeathMatchConfig)GameModeConfig;
        
    [NotNull]
    [ItemNotNull]
    private LeaderBoardItemBase[] LeaderBoard => _leaderBoard.WhereNotNull().ToArray();

    protected override void OnScoringStart()
    {
        base.OnScoringStart();
        // Clears the last killers at round start but keeps scores, which only ResetLeaderBoard
        // zeroes.
        _leaderBoard.WhereNotNull().Foreach(l => l!.Killer = null);
    }

    public override void ResetLeaderBoard()
    {
        for (var i = 0; i < _leaderBoard.Length; i++)
        {
            _leaderBoard[i]?.Reset();
        }
    }

    protected override void PlayerDied(PlayerController dead, PlayerController killer)
    {
        if(!_scoring) return;
        
        // Killer can be null if fatal zone
        if (killer == null)
            killer = dead;
        
        // Suicide
        if (dead == killer)
        {
            if (Config.SuicideEnabled)
            {
                // Example: a score of 0 stays 0 when negative points are off and becomes -1 when
                // they are on; a score of 2 becomes 1 either way.
                if (Config.NegativePointsEnabled || _leaderBoard[dead.PlayerIndex].Score > 0)
                    _leaderBoard[dead.PlayerIndex].Score--; // decrement score if killed self
            }
        }
        else
        {
            _leaderBoard[killer!.PlayerIndex].Score++; // if killed another player, increment killer score
        }

        _leaderBoard[dead.PlayerIndex].Killer = killer.PlayerDescriptor;

        LeaderBoardChanged?.Invoke(LeaderBoard);
    }

    protected override void CreateLeaderBoardItem(int index)
    {
        _leaderBoard[index] = new DeathMathLeaderBoardItem(PlayerManager.Players[index]);
    }
}


public class DeathMathLeaderBoardItem : LeaderBoardItemBase
{
     public DeathMathLeaderBoardItem(PlayerDescriptor player) : base(player)
     {
         
     }
}
