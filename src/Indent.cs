/*
 * Field-only marker attribute in the MultiPropertyAttribute family; it has no settings.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field)]
public class Indent : MultiPropertyAttribute
{
}
