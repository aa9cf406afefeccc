/// <summary>
/// Three bomb sizes whose values rise from small to large, so comparing values compares sizes.
/// </summary>
public enum BombSizeType {
    Small,
    Medium,
    Large,
}
