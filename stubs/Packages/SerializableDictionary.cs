// Stand-in for the "SerializableDictionary" Unity package (azixMcAze): a working replacement, plain C#; not its code.
// SerializableDictionary<TKey,TValue> is a Dictionary (all of its members work) marked [Serializable]; its entries live
// in the Dictionary itself. Copies made by the core's Instantiate work because the core copies a [Serializable]
// dictionary entry by entry (through IDictionary), re-pointing keys and values that are objects inside the copied
// hierarchy, and deep-copying [Serializable] values such as Storage<T>. The game's subclasses must be [Serializable]
// (as with the package in Unity).
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public SerializableDictionary()
    {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
    {
    }

    /// <summary>Replaces the entries with those of <paramref name="dictionary"/>.</summary>
    public void CopyFrom(IDictionary<TKey, TValue> dictionary)
    {
        Clear();
        foreach (KeyValuePair<TKey, TValue> pair in dictionary)
        {
            this[pair.Key] = pair.Value;
        }
    }
}

public static class SerializableDictionary
{
    /// <summary>A value wrapper (for values such as lists that the package could not serialize directly).</summary>
    [Serializable]
    public class Storage<T>
    {
        public T data;
    }
}
