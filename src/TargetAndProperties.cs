/*
 * Generic form of ColorTarget: it lists property paths for members of any value type
 * TPropertyValue rather than only Color. Paths take the form objectPath|TypeName|memberName, and
 * the base class reads the listed paths through PropertyPathsByType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base class to describe dynamically generated "TargetAndProperties" setups
/// </summary>
/// <typeparam name="TProperties">Properties type</typeparam>
[Serializable]
public class TargetAndProperties<TProperties, TPropertyValue> : TargetAndPropertiesBase<TProperties>
{
    protected override IEnumerable<string> GetPropertyPaths(string objectPath, Type objectType, bool recursive)
    {
        foreach (var propertyName in GetPropertyOrFieldNameOfTTypeInType<TPropertyValue>(objectType, Enumerable.Empty<Type>(), recursive))
        {
            yield return objectPath + "|" + objectType.Name + "|" + propertyName;
        }
    }

    protected override System.Collections.Generic.Dictionary<(object objectInstance, Type objectType), string[]> PropertyPathsByType
    {
        get => PropertyPathsByTypeCache;
    }
    /// <summary>
    /// A static field in a generic class is separate for each closed type, so each pairing of
    /// TProperties and TPropertyValue gets its own cache.
    /// </summary>
    static System.Collections.Generic.Dictionary<(object objectInstance, Type objectType), string[]> PropertyPathsByTypeCache = new System.Collections.Generic.Dictionary<(object objectInstance, Type objectType), string[]> ();
}
