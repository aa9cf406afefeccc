using System;

/// <summary>
/// Describes a target and its properties
/// </summary>
[Serializable]
public class TargetProperty_string
{
    [CamelCase]
    public string Name;
    public string Value;
}

/// <summary>
/// Describes a target and its properties
/// </summary>
[Serializable]
public class TargetProperty<T>
{
    [CamelCase]
    public string Name;
    [PropertySelector]
    public string PropertyPath;
    public T Value;
}
