using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 SetX(this Vector2 v, float x)
    {
        // Vectors are structs: the copy is changed and returned, and the caller's vector is left
        // as it was unless reassigned.
        v.x = x;
        return v;
    }

    public static Vector2 SetY(this Vector2 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 SetY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    /// <summary>The point clamped into the bounds.</summary>
    public static Vector3 Clamp(this Vector3 v, Bounds bounds)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        return new Vector3(Mathf.Clamp(v.x, min.x, max.x), Mathf.Clamp(v.y, min.y, max.y), Mathf.Clamp(v.z, min.z, max.z));
    }

    /// <summary>Component-wise product with the x and y of <paramref name="scale"/>.</summary>
    public static Vector2 Multiply(this Vector2 v, Vector3 scale)
    {
        return new Vector2(v.x * scale.x, v.y * scale.y);
    }

    /// <summary>
    /// The direction stretched onto the square of half-side 1 (its larger component becomes +-1), so that multiplied
    /// by a box's half size it lands on the box's edge.
    /// </summary>
    public static Vector2 SquareValue(this Vector2 v)
    {
        float max = Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y));
        // (2, -1) becomes (1, -0.5); the zero vector stays zero instead of dividing by zero.
        return max > 0f ? v / max : Vector2.zero;
    }

    /// <summary>The angle of the vector in degrees (0 = right, 90 = up).</summary>
    public static float ToAngle(this Vector2 v)
    {
        // Ranges from -180 to 180: (0, -1) gives -90, and (-1, 0) gives 180.
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }

    public static float[] ToArray(this Vector3 v)
    {
        return new[] { v.x, v.y, v.z };
    }

    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToVector3(this Vector2 v)
    {
        // z is always 0.
        return new Vector3(v.x, v.y, 0f);
    }
}
