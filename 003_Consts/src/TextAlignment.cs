/// <summary>
/// Vertical placement of the score lines (ScoreTextManager): from the top, centred, or from the bottom.
/// </summary>
public enum TextAlignment
{
    TopCenter,
    CenterCenter,
    BottomCenter
}
