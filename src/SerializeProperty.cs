/*
 * Field attribute that holds a property name string, which only the constructor sets.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SerializeProperty : PropertyAttribute
{
    public string PropertyName { get; private set; }

	public SerializeProperty(string propertyName)
	{
        PropertyName = propertyName;
	}
}
