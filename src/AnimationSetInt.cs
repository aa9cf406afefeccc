/// <summary>
/// Closes the generic parameter setter over int, so it writes with Animator.SetInteger.
/// </summary>
public class AnimationSetInt : AnimationSetParameter<int> {
}
