/// <summary>
/// A player slot; value i is player index i.
/// </summary>
public enum PlayerNumber
{
    /// <summary>
    /// PlayerDescriptor casts PlayerIndex to this enum, so values must stay contiguous from 0.
    /// </summary>
    Player1 = 0,
    Player2 = 1,
    Player3 = 2,
    Player4 = 3,
    Player5 = 4,
    Player6 = 5,
    Player7 = 6,
    Player8 = 7
}
