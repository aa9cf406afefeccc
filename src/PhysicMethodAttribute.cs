using System;

/// <summary>
/// Marks a method that must only be called from the physics step (FixedUpdate).
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class PhysicMethodAttribute : Attribute
{
}
