using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The shop catalogue: bombs, arenas, characters and game modes, and the menu navigation between them.
/// </summary>
public class ShopConfig : ScriptableObject
{
    public static ShopConfig Reference { get; set; }

    /// <summary>
    /// Empty defaults keep lookups working on empty arrays rather than null.
    /// </summary>
    public BombShopItems BombShopItems = new BombShopItems(new BombShopItem[0]);
    public MapShopItems MapShopItems = new MapShopItems(new MapShopItem[0]);
    public CharacterShopItems CharacterShopItems = new CharacterShopItems(new CharacterShopItem[0]);
    public GameModeShopItems GameModeShopItems = new GameModeShopItems(new GameModeShopItem[0]);

    public event Action ItemBought;

    /// <summary>
    /// The items that can be bought, in shop order: bombs, characters, arenas, game modes.
    /// </summary>
    public ShopItem[] BuyableShopItems => AllItems().Where(i => !i.UnlockedByDefault && i.Price > 0).ToArray();

    public int CharacterColorCount()
    {
        return CharacterShopItems.Length;
    }

    public bool IsLocked(string itemId)
    {
        // An unknown id reports not locked.
        var item = AllItems().FirstOrDefault(i => i.ItemID == itemId);
        return item != null && !item.IsUnlocked();
    }

    public void OnItemBought()
    {
        ItemBought?.Invoke();
    }

    public BombShopItem GetNextBomb(string itemId) => Step(BombShopItems, itemId, 1, null);
    public BombShopItem GetPreviousBomb(string itemId) => Step(BombShopItems, itemId, -1, null);

    /// <summary>
    /// The next bomb a player can pick on the custom bomb screen: unlocked, not the "custom" entry.
    /// </summary>
    public BombShopItem GetNextBombNoCustom(string itemId) => Step(BombShopItems, itemId, 1, IsPickableBomb);
    public BombShopItem GetPreviousBombNoCustom(string itemId) => Step(BombShopItems, itemId, -1, IsPickableBomb);

    public MapShopItem GetNextMap(string itemId) => Step(MapShopItems, itemId, 1, null);
    public MapShopItem GetPreviousMap(string itemId) => Step(MapShopItems, itemId, -1, null);

    public GameModeShopItem GetNextModeItem(string itemId) => Step(GameModeShopItems, itemId, 1, null);
    public GameModeShopItem GetPreviousModeItem(string itemId) => Step(GameModeShopItems, itemId, -1, null);

    /// <summary>
    /// The index of the next unlocked character in the direction of <paramref name="delta"/>, wrapping around;
    /// <paramref name="currentIndex"/> when no other is unlocked.
    /// </summary>
    public int GetNextCharacterShopItem(int currentIndex, int delta)
    {
        int count = CharacterShopItems.Length;
        // Only the sign of delta counts, so 3 moves like 1; 0 keeps the current index.
        if (count == 0 || delta == 0)
            return currentIndex;
        int step = Math.Sign(delta);
        // i from 1 to count-1 visits every other index once; e.g. count 4, current 1, delta -1
        // tries 0, 3, 2.
        for (int i = 1; i < count; i++)
        {
            int index = (currentIndex + step * i).Mod(count);
            if (CharacterShopItems[index].IsUnlocked())
                return index;
        }
        return currentIndex;
    }

    private static bool IsPickableBomb(BombShopItem item) => !item.IsCustom && item.IsUnlocked();

    private IEnumerable<ShopItem> AllItems()
    {
        // Same order as BuyableShopItems' documented shop order; null slots are dropped.
        return BombShopItems.Cast<ShopItem>()
            .Concat(CharacterShopItems)
            .Concat(MapShopItems)
            .Concat(GameModeShopItems)
            .Where(i => i != null);
    }

    /// <summary>
    /// The first item after (step 1) or before (step -1) <paramref name="itemId"/> that <paramref name="accept"/> takes,
    /// wrapping around; an unknown id starts before the first item.
    /// </summary>
    private static T Step<T>(ReorderableArray<T> items, string itemId, int step, Func<T, bool> accept) where T : ShopItem
    {
        int count = items.Length;
        if (count == 0)
            return null;
        // -1 means itemId was not found.
        int start = -1;
        for (int i = 0; i < count; i++)
        {
            if (items[i].ItemID == itemId)
            {
                start = i;
                break;
            }
        }
        // For an unknown id, step 1 reaches items[0] first and step -1 reaches the last item
        // first.
        int origin = start >= 0 ? start : (step > 0 ? -1 : 0);
        // Going up to count reaches the start item itself last, so it is returned when it is the
        // only accepted one.
        for (int i = 1; i <= count; i++)
        {
            var item = items[(origin + step * i).Mod(count)];
            if (accept == null || accept(item))
                return item;
        }
        // Reached only when nothing is accepted; the result is then not checked against accept.
        return start >= 0 ? items[start] : items[0];
    }
}
