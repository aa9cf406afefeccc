/// <summary>
/// Closes the generic parameter setter over bool, so it writes with Animator.SetBool.
/// </summary>
public class AnimationSetBool : AnimationSetParameter<bool> {
}
