using UnityEngine;

/// <summary>
/// The bombs drawn from when bombs are "full random".
/// </summary>
public class FullRandomConfig : ScriptableObject
{
    /// <summary>
    /// Only prefabs belong here. An empty array leaves nothing to draw from.
    /// </summary>
    public GameObject[] AllBombPrefabs;
}
