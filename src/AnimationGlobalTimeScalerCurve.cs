using UnityEngine;

/// <summary>
/// Change Time.timeScale with a curve on animation enter and exit.
/// </summary>
public class AnimationGlobalTimeScalerCurve : StateMachineBehaviour
{
    /// <summary>
    /// New Time.timeScale.
    /// </summary>
    public AnimationCurve TimeScale;

    private float _timeScale;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _timeScale = Time.timeScale;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // normalizedTime keeps growing past 1 on looping states, so the curve's wrap mode decides
        // the scale after the first loop.
        Time.timeScale = TimeScale.Evaluate(animatorStateInfo.normalizedTime);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Restores the scale saved on enter, whatever was set elsewhere during the state.
        Time.timeScale = _timeScale;
    }
}
