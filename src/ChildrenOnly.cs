/*
 * Empty field-only marker attribute in the MultiPropertyAttribute family; it holds no data.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class ChildrenOnly : MultiPropertyAttribute
{
}
