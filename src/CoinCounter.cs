using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the coins of the save.
/// </summary>
public class CoinCounter : MonoBehaviour
{
    public Text Text;

    private void OnEnable()
    {
        // Refreshed only on enable; call UpdateCoinCount when coins change while shown.
        UpdateCoinCount();
    }

    public void UpdateCoinCount()
    {
        if (Text != null)
            Text.text = SaveManager.Coins.ToString();
    }
}
