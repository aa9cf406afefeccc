using System;
using UnityEngine;

/// <summary>
/// Shows the field read-only once it holds a value.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionalReadOnlyAttribute : PropertyAttribute
{
}
