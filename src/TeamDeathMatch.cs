/*
 * Scores rounds between teams. While scoring is on, each death counts the teams still alive:
 * exactly one left becomes the scoring team, and none left clears the set. When scoring ends, a
 * single scoring team gains a point, any other count is a draw, and the leaderboard is broadcast.
 * GetTeamsFromPlayers builds one team per distinct customization index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Photon.Pun;
using UnityEngine;

[Serializable]
public class TeamDeathMatch : DeathBasedGameMode
{
    private readonly Team[] _teams;
    private readonly HashSet<Team> _scoringTeams = new HashSet<Team>();

    [NotNull]
    private TeamDeathMathLeaderBoardItem[] _leaderBoard = new TeamDeathMathLeaderBoardItem[PlayerManager.MaxPlayerCount];

    public TeamDeathMatch(TeamDeathMatchConfig config, Team[] teams) : base(config)
    {
        _teams = teams;
        // At least two teams are needed for a winner to exist.
        if (_teams.Length < 2) {
            throw new Exception("TeamDeathMatch works only with at least 2 teams!");
        }

        Initialize();
    }

    protected override void OnScoringStart()
    {
        base.OnScoringStart();
        _scoringTeams.Clear();
        // Killers from the previous round are cleared, while scores are kept.
        _leaderBoard.Foreach(l => { if (l != null) { l.Killer = null; } });
    }

    protected override void OnScoringEnd()
    {
        base.OnScoringEnd();
        // A point is awarded only when exactly one team survived; this matches IsDraw.
        if (_scoringTeams.Count == 1) {
            Team teamToScore = _scoringTeams.First();
            _leaderBoard[teamToScore.TeamDescriptor.PlayerIndex].Score++;
        }

        LeaderBoardChanged?.Invoke(LeaderBoard);
    }

    public override bool IsDraw => _scoringTeams.Count != 1;

    public override IEnumerable<IAbstractPlayerDescriptor> GamePlayers => _teams.Select(t => t.TeamDescriptor);

    public TeamDeathMatchConfig Config => (TeamDeathMatchConfig)GameModeConfig;

    private LeaderBoardItemBase[] LeaderBoard => _leaderBoard.WhereNotNull().ToArray();

    public override void ResetLeaderBoard()
    {
        for (int i = 0; i < _leaderBoard.Length; i++) {
            _leaderBoard[i]?.Reset();
        }
    }

    private IEnumerable<Team> AliveTeams => _teams.Where(t => !t.Dead);

    protected override void PlayerDied(PlayerController dead, PlayerController killer)
    {
        // Deaths outside the scoring window do not affect the round.
        if (_scoring == false) {
            return;
        }

        int aliveTeamCount = AliveTeams.Count();
        if (aliveTeamCount == 1) {
            // With teams A and B, B's last death adds A. If A then dies as well, the count is 0
            // and the set is cleared, giving a draw.
            Team teamAlive = _teams.Where(t => t.Dead == false).First();
            _scoringTeams.Add(teamAlive);
        }

        if (aliveTeamCount == 0) {
            _scoringTeams.Clear();
        }

        Team teamOfDead = _teams.First(t => t.ContainsPlayer(dead));
        // Records who killed a member of the dead player's team; First throws if no team contains
        // that player.
        _leaderBoard[teamOfDead.TeamIndex].Killer = killer.PlayerDescriptor;
    }

    public override bool OpponentsCanPlay => AliveTeams.Count() > 1;

    private static IEnumerable<PlayerDescriptor> Players => PlayerManager.Players.WhereNotNull();

    public static Team[] GetTeamsFromPlayers()
    {
        // The set keeps each customization index once, and team indexes follow the set's
        // enumeration order.
        HashSet<int> customizationIndexes = new HashSet<int>();
        foreach (PlayerDescriptor player in Players) {
            customizationIndexes.Add(player.PlayerCustomization.Index);
        }

        Team[] result = new Team[customizationIndexes.Count];
        int teamIndex = 0;
        foreach (int customizationIndex in customizationIndexes) {
            var teamPlayers = Players.Where(pd => pd.PlayerCustomization.Index == customizationIndex).ToArray();
            result[teamIndex] = new Team(teamPlayers, teamIndex);
            teamIndex++;
        }

        return result;
    }

    protected override void CreateLeaderBoardItem(int index)
    {
        // First throws if no team's descriptor has this PlayerIndex.
        _leaderBoard[index] = new TeamDeathMathLeaderBoardItem(_teams.First(t => t.TeamDescriptor.PlayerIndex == index));
    }
}
