using System;
using UnityEngine;

/// <summary>
/// Draws a property path string as a drop-down of the paths offered by the owning IPropertyTarget.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PropertySelectorAttribute : PropertyAttribute
{
}
