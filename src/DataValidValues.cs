using MyBox;
using UnityEngine;

/// <summary>
/// A configuration used to gather possible/authorized values for properties
/// </summary>
public class DataValidValues : ScriptableObject
{
    public string[] ItemIdValidValues;

    public string[] MapValidValues;

    /// <summary>
    /// Both state lists are read-only in the inspector; only their filter strings are editable
    /// there.
    /// </summary>
    [ReadOnly] public string[] MapStatesValidValues;
    public string MapStatesValidValuesFilter;

    public string[] BombValidValues;

    [ReadOnly] public string[] BombStatesValidValues;
    public string BombStatesValidValuesFilter;
}
