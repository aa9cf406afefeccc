using System;
using UnityEngine;

[Serializable]
public class BombShopItem : ShopItem
{
    /// <summary>
    /// Written into BombDispenser.CustomBombs for the player who picks this item on the custom bomb
    /// screen.
    /// </summary>
    public GameObject BombPrefab;

    /// <summary>
    /// The state of the bomb line in the rules menu.
    /// </summary>
    public string BombStateName;

    /// <summary>
    /// The label on the per-player custom bomb screen.
    /// </summary>
    public string CustomScreenName;

    /// <summary>
    /// The "custom bombs" menu entry (each player picks a bomb); never offered on the custom bomb screen.
    /// </summary>
    public bool IsCustom;
}
