using System;
using UnityEngine;

/// <summary>
/// Shows the field only when the member <see cref="PropertyToCheck"/> equals <see cref="CompareValue"/>
/// (or, without a value, when that member is set / true). Without a member to check, the field is always shown.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionalFieldAttribute : PropertyAttribute
{
    public string PropertyToCheck { get; }
    public object CompareValue { get; }

    /// <summary>
    /// The member is matched by name; nameof, as in CatchBox, keeps it valid across renames.
    /// </summary>
    public ConditionalFieldAttribute(string propertyToCheck = null, object compareValue = null)
    {
        PropertyToCheck = propertyToCheck;
        CompareValue = compareValue;
    }
}
