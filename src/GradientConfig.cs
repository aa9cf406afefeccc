/*
 * Holds the player gradient schemes and applies one of them to a player.
 */
using UnityEngine;

/// <summary>
/// Gradient schemes
/// </summary>
public class GradientConfig : ScriptableObject
{
    public PlayerGradientCustomization[] Configs;

    public static void SetValuesOn(IPlayerCustomizationAppliant instance, PlayerGradientCustomization value)
    {
        value.ApplyTo(instance);
    }
}
