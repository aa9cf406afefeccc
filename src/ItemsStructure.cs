/*
 * Serializable reorderable lists of shop entries: item names plus bomb, character, map and game
 * mode shop items. Each type adds only a constructor that fills the list from any sequence and
 * passes it to ReorderableArray, so one of these lists can be built straight from a LINQ query or
 * another collection.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The Class for Shops and Items that need to be bought (Character, Maps, Bombs)
/// </summary>
[Serializable]
public class ItemsToBuy : ReorderableArray<string>
{
	public ItemsToBuy(IEnumerable<string> elements) : base(elements){}
	
}
[Serializable]
public class BombShopItems : ReorderableArray<BombShopItem>
{
	public BombShopItems(IEnumerable<BombShopItem> elements) : base(elements){}
}
[Serializable]
public class CharacterShopItems : ReorderableArray<CharacterShopItem>
{
	public CharacterShopItems(IEnumerable<CharacterShopItem> elements) : base(elements){}
}
[Serializable]
public class MapShopItems : ReorderableArray<MapShopItem>
{
	public MapShopItems(IEnumerable<MapShopItem> elements) : base(elements){}
}
[Serializable]
public class GameModeShopItems : ReorderableArray<GameModeShopItem>
{
	public GameModeShopItems(IEnumerable<GameModeShopItem> elements) : base(elements){}
}
