using System;
using UnityEngine;

/// <summary>
/// Draws a string field as a drop-down of the values held by the string array field
/// <see cref="ValidValuesField"/> of the DataValidValues asset.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DataValidValuesAttribute : PropertyAttribute
{
    /// <summary>
    /// The argument is a field name, not a list of values; it must match the asset's field name
    /// exactly.
    /// </summary>
    public string ValidValuesField { get; }

    public DataValidValuesAttribute(string validValuesField)
    {
        ValidValuesField = validValuesField;
    }
}
