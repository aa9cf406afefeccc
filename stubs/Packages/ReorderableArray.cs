// Stand-in for Malee's ReorderableList package type ReorderableArray<T> (the project's global copy, with an
// IEnumerable<T> constructor): a working replacement, plain C#; not its code. The elements live in the public
// `array` list, which the core's Instantiate copies.
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ReorderableArray<T> : IList<T>
{
    public List<T> array = new List<T>();

    public ReorderableArray() : this(0)
    {
    }

    public ReorderableArray(int length)
    {
        array = new List<T>(new T[length]);
    }

    public ReorderableArray(IEnumerable<T> elements)
    {
        array = new List<T>(elements ?? Array.Empty<T>());
    }

    // Copies made without running a constructor still get a list.
    private List<T> Items => array ??= new List<T>();

    public T this[int index]
    {
        get => Items[index];
        set => Items[index] = value;
    }

    public int Length => Items.Count;

    public int Count => Items.Count;

    public bool IsReadOnly => false;

    public void Add(T item) => Items.Add(item);

    public void Insert(int index, T item) => Items.Insert(index, item);

    public bool Remove(T item) => Items.Remove(item);

    public void RemoveAt(int index) => Items.RemoveAt(index);

    public void Clear() => Items.Clear();

    public bool Contains(T item) => Items.Contains(item);

    public int IndexOf(T item) => Items.IndexOf(item);

    public void CopyTo(T[] target, int arrayIndex) => Items.CopyTo(target, arrayIndex);

    public void CopyFrom(IEnumerable<T> elements)
    {
        Items.Clear();
        Items.AddRange(elements);
    }

    public T[] ToArray() => Items.ToArray();

    public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
