using System;
using UnityEngine;

/// <summary>
/// Draws a string field as a drop-down of the values returned by the member <see cref="ValidValuesMember"/>
/// of the same object.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ValidValuesAttribute : PropertyAttribute
{
    public string ValidValuesMember { get; }

    public ValidValuesAttribute(string validValuesMember)
    {
        // The name of a member, looked up on the object holding the field, not the values
        // themselves.
        ValidValuesMember = validValuesMember;
    }
}
