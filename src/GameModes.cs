/// <summary>
/// Lists the selectable game modes; DeathMatch is the only one, with value zero.
/// </summary>
public enum GameModes {
    DeathMatch = 0,
}
