using UnityEngine;

public static class MathExtensions
{
    /// <summary>The remainder of value / modulo, always in 0..modulo-1.</summary>
    public static int Mod(this int value, int modulo)
    {
        // C# % keeps the dividend's sign. For example, -1 % 4 is -1, which is shifted to 3. A
        // modulo of 0 throws.
        int remainder = value % modulo;
        return remainder < 0 ? remainder + modulo : remainder;
    }

    /// <summary>The unit vector at the given angle in degrees (0 = right, 90 = up).</summary>
    public static Vector2 DegreeToVector2(this float degrees)
    {
        // Counterclockwise from +x. For example, 90 gives (0, 1).
        float radians = degrees * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
    }
}
