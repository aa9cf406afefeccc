using System.Collections.Generic;
using UnityEngine;

public static class GameplayHelpers
{
    /// <summary>
    /// A random element of the array.
    /// </summary>
    public static T GetRandomElement<T>(T[] array)
    {
        // The int Random.Range excludes the max, so every index can come up. An empty array
        // throws.
        return array[Random.Range(0, array.Length)];
    }

    /// <summary>
    /// The numbers min..max-1, each once, in a random order.
    /// </summary>
    public static IEnumerable<int> GetRandomRange(int min, int max)
    {
        // max <= min gives an empty sequence.
        int count = Mathf.Max(0, max - min);
        var values = new int[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = min + i;
        }
        // Fisher–Yates: j is in 0..i, so every order is equally likely.
        for (int i = count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (values[i], values[j]) = (values[j], values[i]);
        }
        return values;
    }

    /// <summary>
    /// Whether adding <paramref name="delta"/> to <paramref name="current"/> keeps its magnitude under
    /// <paramref name="limit"/>, or at least does not make it larger (slowing down is always allowed).
    /// </summary>
    public static bool WillKeepUnderLimit(float current, float delta, float limit)
    {
        float next = current + delta;
        // Example with limit 10: 8 + 3 = 11 is refused, while 12 - 1 = 11 is allowed because it
        // slows down.
        return Mathf.Abs(next) <= limit || Mathf.Abs(next) <= Mathf.Abs(current);
    }
}
