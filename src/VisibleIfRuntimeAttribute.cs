using System;
using UnityEngine;

/// <summary>
/// Shows the field in the inspector only while the game is running.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class VisibleIfRuntimeAttribute : PropertyAttribute
{
}
