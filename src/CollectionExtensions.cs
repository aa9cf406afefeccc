using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Extension methods on arrays, sequences and queues.
/// </summary>
public static class CollectionExtensions
{
    /// <summary>Whether any element satisfies the predicate, which also receives the element's index.</summary>
    public static bool Any<T>(this IEnumerable<T> source, Func<T, int, bool> predicate)
    {
        int index = 0;
        foreach (T item in source)
        {
            if (predicate(item, index++))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The number of leading elements that satisfy the predicate (the index of the first one that does not).</summary>
    public static int CountUntil<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        int count = 0;
        foreach (T item in source)
        {
            if (!predicate(item))
            {
                break;
            }
            count++;
        }
        return count;
    }

    /// <summary>Enqueues the item, then dequeues the oldest items so that at most <paramref name="capacity"/> remain.</summary>
    public static void EnqueueAndDequeueIfNeeded<T>(this Queue<T> queue, T item, int capacity)
    {
        queue.Enqueue(item);
        // With a capacity of 0 or less the queue ends empty, new item included.
        while (queue.Count > capacity && queue.Count > 0)
        {
            queue.Dequeue();
        }
    }

    /// <summary>The first element, or null when there is none.</summary>
    public static T? FirstOrNull<T>(this IEnumerable<T> source) where T : struct
    {
        // The nullable result tells an empty sequence from one whose first value is default.
        foreach (T item in source)
        {
            return item;
        }
        return null;
    }

    public static void Foreach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    /// <summary>The index of the first element equal to <paramref name="item"/>, or -1.</summary>
    public static int IndexOf<T>(this IEnumerable<T> source, T item)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        int index = 0;
        foreach (T element in source)
        {
            if (comparer.Equals(element, item))
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    /// <summary>One element out of every <paramref name="n"/> (the first, the n+1-th, ...).</summary>
    public static IEnumerable<T> OutOf<T>(this IEnumerable<T> source, int n)
    {
        // An n of 0 or less keeps every element; n = 3 keeps indices 0, 3, 6.
        int step = Mathf.Max(1, n);
        return source.Where((item, index) => index % step == 0);
    }

    /// <summary>A random element (UnityEngine.Random); default when empty.</summary>
    public static T RandomElement<T>(this IList<T> list)
    {
        // The int Range excludes its max, so indices run 0 to Count - 1.
        return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>A random element different from <paramref name="except"/>; <paramref name="except"/> itself when no other exists.</summary>
    public static T RandomElementExcept<T>(this IList<T> list, T except)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        // Removes every copy of except: [A, A, B] except A gives B. Allocates a new list per call.
        List<T> others = list.Where(item => !comparer.Equals(item, except)).ToList();
        return others.Count == 0 ? except : others[UnityEngine.Random.Range(0, others.Count)];
    }

    /// <summary>Sets every element of the array to <paramref name="value"/>.</summary>
    public static void SetValues<T>(this T[] array, T value)
    {
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = value;
        }
    }

    /// <summary>The first <paramref name="count"/> elements of the array.</summary>
    public static IEnumerable<T> SubSegment<T>(this T[] array, int count)
    {
        // Lazy like the overload it calls: nothing runs until enumerated.
        return array.SubSegment(0, count);
    }

    /// <summary>The <paramref name="count"/> elements of the array from <paramref name="start"/> (fewer at its end).</summary>
    public static IEnumerable<T> SubSegment<T>(this T[] array, int start, int count)
    {
        // Length 5, start 3, count 4 yields indices 3 and 4; a negative start begins at 0 but
        // still ends at start + count.
        int end = Mathf.Min(array.Length, start + count);
        for (int i = Mathf.Max(0, start); i < end; i++)
        {
            yield return array[i];
        }
    }

    public static IEnumerable<T> ToEnumerable<T>(this Array array)
    {
        // Cast throws during enumeration when an element is not a T.
        return array.Cast<T>();
    }

    /// <summary>The elements that are not null (for Unity objects: not destroyed either).</summary>
    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source)
    {
        // Unity's == reports destroyed objects as null while the reference is still set, hence the
        // second test.
        return source.Where(item => item != null && !(item is UnityEngine.Object unityObject && unityObject == null));
    }

    /// <summary>Each element with its index.</summary>
    public static IEnumerable<(T item, int index)> WithIndex<T>(this IEnumerable<T> source)
    {
        return source.Select((item, index) => (item, index));
    }
}
