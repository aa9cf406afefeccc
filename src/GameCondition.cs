/// <summary>
/// Match conditions: classic, zero gravity, night, and two random choices, with Classic as zero.
/// </summary>
public enum GameCondition
{
    Classic,
    ZeroGravity,
    ByNight,
    Random,
    FullRandom
}
