/*
 * Maps colors to lists of color targets, where each target holds property paths and the color to
 * write there. ColorTarget builds those paths from the Color-typed members the inherited
 * reflection helper reports for a type. ColorConfigScriptableObject lets callers pick one color's
 * target list by its position in the dictionary's key order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;

/// <summary>
/// Dictionary of [color, the list of target properties, that should be colored this color] 
/// </summary>
[Serializable]
public class ColorTargetProperty
{
    [PropertySelector]
    public string PropertyPath;
    public Color Color;
}
[Serializable]
public class ColorTargetPropertyList : ReorderableArray<ColorTargetProperty>
{
}
[Serializable]
public class ColorTarget : TargetAndPropertiesBase<ColorTargetPropertyList>
{
    protected override IEnumerable<string> GetPropertyPaths(string objectPath, Type objectType, bool recursive)
    {
        foreach (var propertyName in GetPropertyOrFieldNameOfTTypeInType<Color>(objectType, Enumerable.Empty<Type>(), recursive))
        {
            // Each path joins three parts with "|": an object path "Body" on a type named Renderer
            // with member "color" gives "Body|Renderer|color".
            yield return objectPath + "|" + objectType.Name + "|" + propertyName;
        }
    }

    protected override System.Collections.Generic.Dictionary<(object objectInstance, Type objectType), string[]> PropertyPathsByType
    {
        get => PropertyPathsByTypeCache;
    }
    /// <summary>
    /// Being static, this cache is shared by every ColorTarget and keyed by both instance and type.
    /// </summary>
    static System.Collections.Generic.Dictionary<(object objectInstance, Type objectType), string[]> PropertyPathsByTypeCache = new System.Collections.Generic.Dictionary<(object objectInstance, Type objectType), string[]> ();
}
[Serializable]
public class ColorListStorage : SerializableDictionary.Storage<List<ColorTarget>>
{
}
[Serializable]
public class ColorDictionary : SerializableDictionary<Color, ColorListStorage> {
}
/// <summary>
/// Color scheme base
/// </summary>
public class ColorConfigScriptableObject : ScriptableObject
{
    public ColorDictionary ColorDictionary;

    Color[] _colorKeys = new Color[0];
    Color[] ColorKeys
    {
        get
        {
            // The keys are copied once, on first use; an empty dictionary leaves the array empty,
            // so it is copied again on each call.
            if (_colorKeys.Length == 0)
            {
                _colorKeys = ColorDictionary.Keys.ToArray();
            }
            return _colorKeys;
        }
    }

    public ColorListStorage GetColors(int index)
    {
        // An index outside 0 to key count minus one throws.
        return ColorDictionary[ColorKeys[index]];
    }
}
