/*
 * Decides whether a player's party entry holds the top score while the scores are not all tied,
 * reading each score from ScoreManagerBase by the entry's PlayerIndex.
 */
using System.Linq;

public static class PartyHelpers
{
    public static bool IsPartyLeader(PlayerController player)
    {
        if (PartyManager.Instance == null) return false;
        if (!PartyManager.Instance.PartyStarted) return false;

        var playingPlayers = PartyManager.Instance.PlayingPlayers.WhereNotNull().ToArray();
        var playerInCharge = playingPlayers.First(p => p.Players.Contains(player.PlayerDescriptor));
        
        var scores = playingPlayers.WhereNotNull().Select( p => ScoreManagerBase.Instance.GetScore(p.PlayerIndex)).ToArray();
        var playerScore = ScoreManagerBase.Instance.GetScore(playerInCharge.PlayerIndex);
        var maxScore = scores.Max();

        // Example: scores of 3 and 3 give no leader; scores of 3 and 1 make only the entry with 3
        // the leader.
        var partyLeaderExists = scores.Any(s => s != maxScore);
        return partyLeaderExists && maxScore == playerScore;
    }
}
