using System;
using UnityEngine;

/// <summary>
/// Shows the field greyed out (not editable) in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute
{
}
