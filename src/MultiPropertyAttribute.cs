using UnityEngine;
using System;

/// <summary>
/// Abstract, so only its subclasses can be applied, each to fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
// This base attribute is here to group multiple properties together so I don't have to overlead the PropertyDrawer call with if/else
public abstract class MultiPropertyAttribute : PropertyAttribute
{
}
