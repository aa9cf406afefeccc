/*
 * Data-free field marker attribute grouped under MultiPropertyAttribute.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
public class MultiDelayed : MultiPropertyAttribute
{
}
