using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the coins of the save.
/// </summary>
public class CoinCounter : MonoBehaviour
{
    public Text Text;
    public TextMesh TextMesh;

    private void OnEnable()
    {
        UpdateCoinCount();
    }

    public void UpdateCoinCount()
    {
        var coins = SaveManager.Coins.ToString();
        if (Text != null)
            Text.text = coins;
        if (TextMesh != null)
            TextMesh.text = coins;
    }
}
