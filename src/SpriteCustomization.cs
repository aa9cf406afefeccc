/*
 * Sprite scheme that swaps only the player's taunt sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SpriteCustomization
{
    public string Name;
    public Sprite TauntSprite;
    
    public void ApplyTo(IPlayerCustomizationAppliant appliant)
    {
        appliant.TauntSprite.sprite = TauntSprite;
    }
}
