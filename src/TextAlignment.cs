/// <summary>
/// Vertical placement of the score lines (ScoreTextManager): centred.
/// </summary>
public enum TextAlignment
{
    /// <summary>
    /// The only member, so every use of this enum means centred.
    /// </summary>
    CenterCenter
}
