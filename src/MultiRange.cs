/*
 * Field attribute that stores min and max bounds, set once by its constructor.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class MultiRange : MultiPropertyAttribute
{
    private readonly float _min, _max;

    public MultiRange(float min, float max)
    {
        _min = min;
        _max = max;
    }
}
