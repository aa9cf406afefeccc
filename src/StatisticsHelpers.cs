using System.Collections.Generic;
using System.Linq;

public static class StatisticsHelpers
{
    /// <summary>
    /// The median of the values (0 when there are none).
    /// </summary>
    public static float Median(IEnumerable<int> values)
    {
        int[] sorted = values.OrderBy(v => v).ToArray();
        if (sorted.Length == 0)
        {
            return 0f;
        }
        int middle = sorted.Length / 2;
        // An even count averages the two middle values: {1, 2, 3, 4} gives (2 + 3) / 2 = 2.5.
        return sorted.Length % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2f;
    }
}
