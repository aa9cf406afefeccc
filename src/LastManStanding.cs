/*
 * Scores survival rounds: each counted death re-checks who is still alive and remembers a lone
 * survivor. At scoring end that survivor gains one point, and then the leaderboard is broadcast.
 * Deaths also record their killer, but only scoring end raises LeaderBoardChanged.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

public class LastManStanding : DeathBasedGameMode
{ 
    /// <summary>
    /// Survivors seen during the round; PlayerDescriptor equality by PlayerNumber keeps repeated
    /// additions of one player to a single entry.
    /// </summary>
    private HashSet<PlayerDescriptor> _scoringPlayers = new HashSet<PlayerDescriptor>();
    
    [NotNull]
    private DeathMathLeaderBoardItem[] _leaderBoard = new DeathMathLeaderBoardItem[PlayerManager.MaxPlayerCount];

    public LastManStanding(LastManStandingConfig config) : base(config)
    {
        Initialize();
    }

    /// <summary>
    /// For linters
    /// </summary> 
    public LastManStandingConfig Config => (LastManStandingConfig)GameModeConfig;

    protected override void OnScoringStart()
    {
        base.OnScoringStart();
        _scoringPlayers.Clear();
        _leaderBoard.WhereNotNull().Foreach(l => l!.Killer = null);
    }

    protected override void OnScoringEnd()
    {
        base.OnScoringEnd();

        // Example: of three players, two die in turn; the second death leaves one alive, so that
        // player is stored and gets one point here.
        if (_scoringPlayers.Count == 1)
        {
            var scorer = _scoringPlayers.First(); // should never go here with more than 1
            _leaderBoard[scorer.PlayerIndex].Score++;
        }
        
        LeaderBoardChanged?.Invoke(LeaderBoard);
    }
    
    /// <summary>
    /// Zero survivors, for instance when the last players died together and the set was cleared,
    /// counts as a draw.
    /// </summary>
    public override bool IsDraw => _scoringPlayers.Count != 1;
    
    [NotNull]
    [ItemNotNull]
    private LeaderBoardItemBase[] LeaderBoard => _leaderBoard.WhereNotNull().ToArray();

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

        // Lazy query, so Count and First below each re-enumerate the current players.
        var aliveplayers = PlayerManager.Players.Select(p => p?.PlayerController)
            .Where(p => p != null && !p.IsDead);

        var count = aliveplayers.Count();
        if (count == 1)
        {
            _scoringPlayers.Add(aliveplayers.First().PlayerDescriptor);
        }
        
        if (count == 0)
        {
            _scoringPlayers.Clear();
        }

        _leaderBoard[dead.PlayerIndex].Killer = killer.PlayerDescriptor;
    }

    protected override void CreateLeaderBoardItem(int index)
    {
        _leaderBoard[index] = new DeathMathLeaderBoardItem(PlayerManager.Players[index]);
    }
}
