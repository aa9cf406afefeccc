using System;

/// <summary>
/// Draws a RangedFloat / RangedInt as a min-max slider between <see cref="Min"/> and <see cref="Max"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MinMaxRangeAttribute : Attribute
{
    public float Min { get; }
    public float Max { get; }

    /// <summary>
    /// The constructor does not check that min is not above max.
    /// </summary>
    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}
