using System;
using UnityEngine;

/// <summary>
/// Draws a GuidReference field (a cross-scene reference to a game object).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class GuidReferenceAttribute : PropertyAttribute
{
}
