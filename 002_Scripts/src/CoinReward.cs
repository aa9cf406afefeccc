using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives coins at the end of a party: an amount per player and another per winner.
/// </summary>
public class CoinReward : MonoBehaviour
{
    public int CoinsPerPlayer = 10;
    public int CoinsPerWinner = 20;

    /// <summary>
    /// Optional: shows the last reward ("+N").
    /// </summary>
    public Text RewardText;

    public int LastReward { get; private set; }

    public void GiveReward(PlayerDescriptor[] players, PlayerDescriptor[] winners)
    {
        int playerCount = players?.Count(p => p != null) ?? 0;
        int winnerCount = winners?.Count(p => p != null) ?? 0;
        LastReward = playerCount * CoinsPerPlayer + winnerCount * CoinsPerWinner;
        SaveManager.Coins += LastReward;
        if (RewardText != null)
            RewardText.text = "+" + LastReward;
    }
}
