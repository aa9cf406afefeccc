using UnityEngine;

public static class MathsHelpers
{
    /// <summary>
    /// The value rounded to the nearest multiple of step.
    /// </summary>
    public static int Round(int value, int step)
    {
        // Step 0 would divide by zero, so the value is returned unchanged.
        if (step == 0)
        {
            return value;
        }
        // Mathf.RoundToInt rounds halves to even. Round(15, 10) gives 20, and Round(25, 10) also
        // gives 20.
        return Mathf.RoundToInt((float)value / step) * step;
    }

    /// <summary>
    /// Intersection of the line through a1, a2 with the line through b1, b2. When the lines are parallel,
    /// <paramref name="areSegmentsCollinear"/> is true and b1 is returned.
    /// </summary>
    public static Vector2 GetIntersectionPointCoordinates(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out bool areSegmentsCollinear)
    {
        // Cross product of the two directions. Zero means parallel or collinear lines.
        float denominator = (b2.x - b1.x) * (a2.y - a1.y) - (b2.y - b1.y) * (a2.x - a1.x);
        if (Mathf.Approximately(denominator, 0f))
        {
            areSegmentsCollinear = true;
            return b1;
        }
        areSegmentsCollinear = false;
        // mu is the position along b: 0 gives b1 and 1 gives b2. Values outside 0..1 still return
        // a point, since lines, not segments, are intersected.
        float mu = ((a1.x - b1.x) * (a2.y - a1.y) - (a1.y - b1.y) * (a2.x - a1.x)) / denominator;
        return b1 + (b2 - b1) * mu;
    }
}
