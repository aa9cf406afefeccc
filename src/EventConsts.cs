/// <summary>
/// Provides all the strings that identify an Event, for all events in the game.
/// </summary>
public static class EventConsts
{
    /// <summary>
    /// Invoked by Admin players to start a new party.
    /// </summary>
    public const string StartNewParty = nameof(StartNewParty);

}
