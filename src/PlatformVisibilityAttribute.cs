using System;
using UnityEngine;

/// <summary>
/// Shows the field in the inspector only for the given platforms.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PlatformVisibilityAttribute : PropertyAttribute
{
    public EnablePlatformType Platforms { get; }

    /// <summary>
    /// Stores the platforms for the inspector drawer that decides visibility.
    /// </summary>
    public PlatformVisibilityAttribute(EnablePlatformType platforms)
    {
        Platforms = platforms;
    }
}
