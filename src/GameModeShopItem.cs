using System;

/// <summary>
/// AnimStateName must match a state name in the rules menu animator.
/// </summary>
[Serializable]
public class GameModeShopItem : ShopItem
{
    /// <summary>
    /// The state of the game mode line in the rules menu.
    /// </summary>
    public string AnimStateName;
}
