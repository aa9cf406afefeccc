/// <summary>
/// Closes the delayed setter over bool, so SetBool runs once the delay runs out.
/// </summary>
public class AnimationSetBoolDelayed : AnimationSetParameterDelayed<bool> {
}
