using MyBox;
using UnityEngine;

/// <summary>
/// Color schemes
/// </summary>
public class ColorConfig : ScriptableObject
{
    public PlayerColorCustomization[] Configs;
    
    /// <summary>
    /// Configs for default objects
    /// </summary>
    public CuveCustomization[] CuveConfigs;
    /// <summary>
    /// Configs for UI objects
    /// </summary>
    public UICustomization[] UIConfigs;

    /// <summary>
    /// Overloads are chosen at compile time from the declared types of both arguments.
    /// </summary>
    public static void SetValuesOn(IPlayerCustomizationAppliant instance, PlayerColorCustomization value)
    {
        value.ApplyTo(instance);
    }
    
    /// <summary>
    /// Delegates entirely to value.ApplyTo, so CuveCustomization decides which fields change.
    /// </summary>
    public static void SetValuesOn(ICuve instance, CuveCustomization value)
    {
        value.ApplyTo(instance);
    }
}
