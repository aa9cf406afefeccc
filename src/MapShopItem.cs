using System;

/// <summary>
/// Serializable so Unity stores the map fields with the inherited shop fields.
/// </summary>
[Serializable]
public class MapShopItem : ShopItem
{
    /// <summary>
    /// Build index of the arena scene, -1 for entries without a scene (random arena).
    /// </summary>
    public int MapSceneBuildIndex = -1;

    /// <summary>
    /// The state of the arena line in the rules menu.
    /// </summary>
    public string LevelModeStateName;
}
