using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// A target game object and the properties to set on it; each subclass builds the property paths of one component type
/// ("objectPath|TypeName|memberName") for [PropertySelector] fields and keeps its own cache of them.
/// </summary>
/// <typeparam name="TProperties">Properties type</typeparam>
[Serializable]
public abstract class TargetAndPropertiesBase<TProperties>
{
    public GameObject Target;
    public TProperties Properties;

    protected abstract IEnumerable<string> GetPropertyPaths(string objectPath, Type objectType, bool recursive);

    /// <summary>
    /// Paths already found, by (object, type). The object key is (component, objectPath, recursive).
    /// </summary>
    protected abstract Dictionary<(object objectInstance, Type objectType), string[]> PropertyPathsByType { get; }

    /// <summary>
    /// Names of the settable fields and properties of <paramref name="type"/> whose type is <typeparamref name="T"/>
    /// (public, or [SerializeField] fields). When recursive, also the members of type T inside its other members
    /// (plain classes and structs, not Unity objects), as "member.innerMember"; <paramref name="excludedTypes"/> are not
    /// entered (nor the types already being visited).
    /// </summary>
    protected static IEnumerable<string> GetPropertyOrFieldNameOfTTypeInType<T>(Type type, IEnumerable<Type> excludedTypes, bool recursive)
    {
        // Built anew at each level, so only the types on the current path and the caller's
        // exclusions are skipped; a sibling member may still enter the same type.
        var excluded = new HashSet<Type>(excludedTypes) { type };
        foreach ((string name, Type memberType) in GetSettableMembers(type))
        {
            // A member of type T is listed and never entered, even when recursive.
            if (typeof(T).IsAssignableFrom(memberType))
            {
                yield return name;
            }
            else if (recursive && CanEnter(memberType) && !excluded.Contains(memberType))
            {
                foreach (string inner in GetPropertyOrFieldNameOfTTypeInType<T>(memberType, excluded, true))
                {
                    yield return name + "." + inner;
                }
            }
        }
    }

    private static IEnumerable<(string name, Type memberType)> GetSettableMembers(Type type)
    {
        // Without DeclaredOnly, private fields declared in base classes are still not returned.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (FieldInfo field in type.GetFields(flags))
        {
            // Readonly, const and compiler-generated fields (such as auto-property backing fields)
            // are never listed.
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                continue;
            }
            // Private fields count only with [SerializeField].
            if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
            {
                yield return (field.Name, field.FieldType);
            }
        }
        // Public properties with a public getter and setter (GetSetMethod() without arguments
        // finds only a public one), indexers excluded.
        foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                && property.GetSetMethod() != null && property.GetGetMethod() != null)
            {
                yield return (property.Name, property.PropertyType);
            }
        }
    }

    private static bool CanEnter(Type type)
    {
        // Types that are not searched for inner members: primitives, enums, pointers, strings,
        // decimals, Unity objects, collections and delegates.
        return !type.IsPrimitive && !type.IsEnum && !type.IsPointer && type != typeof(string) && type != typeof(decimal)
               && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type)
               && !typeof(Delegate).IsAssignableFrom(type);
    }
}
