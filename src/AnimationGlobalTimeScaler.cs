using MyBox;
using UnityEngine;

/// <summary>
/// Change Time.timeScale on animation enter and exit.
/// </summary>
public class AnimationGlobalTimeScaler : StateMachineBehaviour
{
    /// <summary>
    /// New Time.timeScale.
    /// </summary>
    public float TimeScale;

    private float _timeScale;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Saved so exit can put the previous scale back.
        _timeScale = Time.timeScale;
        Time.timeScale = TimeScale;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Restores only if the scale is still ours; a scale set by something else meanwhile is
        // kept.
        if (Time.timeScale == TimeScale)
            Time.timeScale = _timeScale;
    }
}
