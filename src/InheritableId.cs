using System;

/// <summary>
/// Inspector-side identifier of the model (prefab) an object inherits from. Nothing reads it at run time.
/// </summary>
[Serializable]
public class InheritableId
{
    /// <summary>
    /// Serialized with the object, but editing it changes no run-time behaviour.
    /// </summary>
    public string Id;
}
