using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The IScoreDrawer half of ScoreText: the score is counted here and written as a number in <see cref="Text"/>.
/// </summary>
public partial class ScoreText
{
    public Text Text;

    private int _score;

    public int Score => _score;

    public void AddPoints(int points)
    {
        _score += points;
        if (Text != null)
        {
            Text.text = _score.ToString();
        }
    }
}
