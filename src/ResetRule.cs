/// <summary>
/// When an AnimationReset*Trigger behaviour resets its trigger(s).
/// </summary>
public enum ResetRule
{
    OnEnter,
    OnExit,
    OnEnterAndExit,
    /// <summary>
    /// Resets on every update of the state, not only on a transition.
    /// </summary>
    OnUpdate
}
