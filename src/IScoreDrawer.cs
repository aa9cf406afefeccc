/// <summary>
/// Holds an integer score that is changed by adding a number of points.
/// </summary>
public interface IScoreDrawer
{
    int Score { get; }

    void AddPoints(int points);
}
