using System;

/// <summary>
/// A character (colour) of the lobby; its index is the character colour index.
/// </summary>
[Serializable]
public class CharacterShopItem : ShopItem
{
}
