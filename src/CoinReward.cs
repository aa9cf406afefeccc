using System.Linq;
using UnityEngine;

/// <summary>
/// Gives coins at the end of a party: an amount per player and another per winner.
/// </summary>
public class CoinReward : MonoBehaviour
{
    public int CoinsPerPlayer = 10;
    public int CoinsPerWinner = 20;

    public void GiveReward(PlayerDescriptor[] players, PlayerDescriptor[] winners)
    {
        int playerCount = players?.Count(p => p != null) ?? 0;
        int winnerCount = winners?.Count(p => p != null) ?? 0;
        // Null arrays and entries count as zero; with defaults, 4 players and 1 winner give 60
        // coins.
        SaveManager.Coins += playerCount * CoinsPerPlayer + winnerCount * CoinsPerWinner;
    }
}
