/*
 * Field attribute that stores a method name as a string, plus a button width that starts from a
 * shared static default.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public float ButtonWidth
    {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }

    /// <summary>
    /// This is static and writable, so changing it sets the starting width of every attribute
    /// created afterwards.
    /// </summary>
    public static float kDefaultButtonWidth = 80;
    private float                 _buttonWidth = kDefaultButtonWidth;

    public readonly string     MethodName;

    public InspectorButtonAttribute(string MethodName)
    {
        this.MethodName = MethodName;
    }
}
