/*
 * Field attribute that names a visibility member by string, with an optional Negate flag.
 */
using System;
using UnityEngine;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field)]
public class VisibleIf : MultiPropertyAttribute
{
    public string VisibilityItem { get; }
    public bool Negate { get; }

    private MethodInfo eventMethodInfo = null;
    private FieldInfo fieldInfo = null;
    private PropertyInfo propertyInfo = null;

    public VisibleIf(string methodName, bool negate = false)
    {
        // The name is stored as given and is not looked up when the attribute is built.
        VisibilityItem = methodName;
        Negate = negate;
    }
}
