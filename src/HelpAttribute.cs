using System;
using NonEditor;
using UnityEngine;

/// <summary>
/// Shows a help box with <see cref="Text"/> above the field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class HelpAttribute : PropertyAttribute
{
    public string Text { get; }
    public MessageType Type { get; }

    /// <summary>
    /// MessageType comes from NonEditor, not UnityEditor. Info is the default.
    /// </summary>
    public HelpAttribute(string text, MessageType type = MessageType.Info)
    {
        Text = text;
        Type = type;
    }
}
