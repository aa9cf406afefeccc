using UnityEngine;

/// <summary>
/// Bomb color configs
/// </summary>
public class BombConfig : ScriptableObject
{
	public BombCustomization[] Configs;

	/// <summary>
	/// Delegates entirely to value.ApplyTo, so BombCustomization decides what changes.
	/// </summary>
	public static void SetValuesOn(IBombAppliant instance, BombCustomization value)
	{
		value.ApplyTo(instance);
	}
}
