/// <summary>
/// The IScoreDrawer half of ScoreText: the score is counted here.
/// </summary>
public partial class ScoreText
{
    private int _score;

    public int Score => _score;

    public void AddPoints(int points)
    {
        // Not clamped: negative points can take the score below zero.
        _score += points;
    }
}
