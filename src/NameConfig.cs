using UnityEngine;

/// <summary>
/// Name schemes
/// </summary>
public class NameConfig : ScriptableObject
{
    /// <summary>
    /// Each entry pairs a display name with its ordered candidate player names.
    /// </summary>
    public NameCustomization[] Configs;
}
