/// <summary>
/// Closes the generic parameter setter over float, so it writes with Animator.SetFloat.
/// </summary>
public class AnimationSetFloat : AnimationSetParameter<float> {
}
