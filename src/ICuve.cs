using UnityEngine;

/// <summary>
/// Permet au manager de jeu d'identifier les cuves 
/// </summary>
public interface ICuve
{
    /// <summary>
    /// The player name uses a TextMesh in the scene, not a UI Text.
    /// </summary>
    TextMesh PlayerName { get; }
    SpriteRenderer CuveGlass { get; }
}
