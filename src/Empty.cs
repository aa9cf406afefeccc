using System;

/// <summary>
/// A serialized field with no data, drawn by the inspector as a button.
/// </summary>
[Serializable]
public class Empty
{
}
