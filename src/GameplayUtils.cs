public static class GameplayUtils
{
    /// <summary>
    /// (value + delta) wrapped into 0..count-1.
    /// </summary>
    public static int Add(int value, int delta, int count)
    {
        // A count of zero or less has no valid index, so 0 is returned.
        if (count <= 0)
        {
            return 0;
        }
        // Negative sums wrap too: Add(0, -1, 5) is 4.
        return (value + delta).Mod(count);
    }

    /// <summary>
    /// Whether value is outside min..max (both included).
    /// </summary>
    public static bool NotInRange(int value, int min, int max)
    {
        return value < min || value > max;
    }
}
