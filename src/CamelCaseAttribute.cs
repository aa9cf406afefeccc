using System;
using UnityEngine;

/// <summary>
/// Keeps a string field written in camelCase in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CamelCaseAttribute : PropertyAttribute
{
}
