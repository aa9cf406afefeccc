using System;
using System.Collections.Generic;

public static class EnumerableExtensions
{
    /// <summary>
    /// Calls the factory <paramref name="count"/> times, lazily, and yields each result.
    /// </summary>
    public static IEnumerable<T> Repeat<T>(Func<T> factory, int count)
    {
        // A count of zero or less yields nothing. Each enumeration calls the factory again.
        for (int i = 0; i < count; i++)
        {
            yield return factory();
        }
    }
}
