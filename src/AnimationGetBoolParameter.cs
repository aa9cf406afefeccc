using UnityEngine;

/// <summary>
/// Get bool parameter from one animator to another animator.
/// </summary>
public class AnimationGetBoolParameter : AnimationGetParameter<bool>
{
}
