using System;
using UnityEngine;

/// <summary>
/// An item of the shop, unlocked by default, free, or bought with coins.
/// </summary>
[Serializable]
public class ShopItem
{
    public string ItemID;
    public int Price;
    public Sprite ItemIcon;
    public bool UnlockedByDefault;

    public bool IsUnlocked()
    {
        // Free items count as unlocked without being recorded in the save.
        return UnlockedByDefault || Price == 0 || SaveManager.IsItemUnlocked(ItemID);
    }
}
