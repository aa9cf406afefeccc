using UnityEngine;

public static class VectorHelpers
{
    /// <summary>
    /// Signed angle in degrees from <paramref name="from"/> to <paramref name="to"/>, in (-180, 180].
    /// </summary>
    public static float GetAngle180L180(Vector2 from, Vector2 to)
    {
        float angle = Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x);
        angle *= Mathf.Rad2Deg;
        while (angle <= -180f)
        {
            angle += 360f;
        }
        while (angle > 180f)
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
        float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// The vector turned to the nearest multiple of <paramref name="angle"/> degrees, keeping its length.
    /// </summary>
    public static Vector2 GetVector2ModuloAngle(this Vector2 vector, float angle)
    {
        if (angle <= 0f || vector == Vector2.zero)
        {
            return vector;
        }
        float current = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
        float snapped = Mathf.Round(current / angle) * angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(snapped), Mathf.Sin(snapped)) * vector.magnitude;
    }
}
