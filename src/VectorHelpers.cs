using UnityEngine;

public static class VectorHelpers
{
    /// <summary>
    /// Angle in degrees from <paramref name="from"/> to <paramref name="to"/> (counter-clockwise), in [-90, 270): it holds
    /// the 0 to 180 of a thrown bomb's rotation (Vector2.Angle) away from its ends, so a rotation lerped towards it turns
    /// the short way, thrown left or right.
    /// </summary>
    public static float GetAngle180L180(Vector2 from, Vector2 to)
    {
        // The difference of two Atan2 results lies in (-360, 360), so each loop below runs at most
        // once. For example, from (0,-1) at -90 to (-1,0) at 180 gives 270, which the second loop
        // turns into -90.
        float angle = Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x);
        angle *= Mathf.Rad2Deg;
        while (angle < -90f)
        {
            angle += 360f;
        }
        while (angle >= 270f)
        {
            angle -= 360f;
        }
        return angle;
    }

    /// <summary>
    /// A random direction of length 1.
    /// </summary>
    public static Vector2 GetRandomVector()
    {
        // Random.Range with floats can return 360 itself, which is the same direction as 0.
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// The vector turned to the nearest multiple of <paramref name="angle"/> degrees, keeping its length.
    /// </summary>
    public static Vector2 GetVector2ModuloAngle(this Vector2 vector, float angle)
    {
        // An angle of 0 would divide by zero below, and a negative one would snap to multiples of
        // its absolute value.
        if (angle <= 0f || vector == Vector2.zero)
        {
            return vector;
        }
        float current = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
        // Vector at 30 degrees with angle 45: Round(0.667) = 1, so 45 degrees. Mathf.Round sends
        // halves to the even integer, so 22.5 snaps to 0.
        float snapped = Mathf.Round(current / angle) * angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(snapped), Mathf.Sin(snapped)) * vector.magnitude;
    }
}
