/*
 * Draws a debug circle as a closed polygon of straight rays.
 */
using UnityEngine;

public static class DebugUtils
{
    private const int CircleSegments = 24;

    /// <summary>
    /// Draws a circle with debug lines.
    /// </summary>
    public static void DebugDrawCircle(Vector2 center, float radius, Color color)
    {
        Vector2 previous = center + new Vector2(radius, 0f);
        for (int i = 1; i <= CircleSegments; i++)
        {
            // With 24 segments, i = 6 gives a quarter turn, and i = 24 comes back to the angle-0
            // start point, which closes the circle.
            float angle = i * 2f * Mathf.PI / CircleSegments;
            Vector2 next = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
            Debug.DrawRay(previous, next - previous, color);
            previous = next;
        }
    }
}
