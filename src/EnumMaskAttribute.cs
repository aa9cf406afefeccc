using System;
using UnityEngine;

/// <summary>
/// Draws a [Flags] enum field as a mask (several values can be ticked).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumMaskAttribute : PropertyAttribute
{
}
