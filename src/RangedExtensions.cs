using UnityEngine;

public static class RangedExtensions
{
    /// <summary>A random value between the range's Min and Max (UnityEngine.Random).</summary>
    public static float GetRandomInRange(this RangedFloat range)
    {
        // This is the float overload, so Max itself can be returned.
        return Random.Range(range.Min, range.Max);
    }
}
