using System;
using UnityEngine;

/// <summary>
/// Draws a (bool) field as an inspector button that calls the method <see cref="MethodName"/> with <see cref="Parameters"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ButtonAttribute : PropertyAttribute
{
    /// <summary>
    /// Resolved by name, so renaming the target method without this string breaks the button.
    /// </summary>
    public string MethodName { get; }
    public string ButtonName { get; }
    public string Tooltip { get; }
    public bool Flag1 { get; }
    public bool Flag2 { get; }
    public object[] Parameters { get; }

    public ButtonAttribute(string methodName, string buttonName, string tooltip, bool flag1, bool flag2, object[] parameters)
    {
        MethodName = methodName;
        ButtonName = buttonName;
        Tooltip = tooltip;
        Flag1 = flag1;
        Flag2 = flag2;
        Parameters = parameters;
    }
}
