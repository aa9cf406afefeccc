/*
 * Holds the sprite schemes and applies one of them to a player.
 */
using UnityEngine;

/// <summary>
/// Sprite schemes
/// </summary>
public class SpriteConfig : ScriptableObject
{
    public SpriteCustomization[] Configs;

    public static void SetValuesOn(IPlayerCustomizationAppliant instance, SpriteCustomization value)
    {
        value.ApplyTo(instance);
    }
}
