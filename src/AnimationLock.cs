/*
 * Holds the animator bool named by LockName true from state entry until the state's normalized
 * time passes LockTime. At that point it optionally resets a trigger through ResetTrigger and
 * clears the bool, and exit clears the bool as well.
 */
using UnityEngine;

public class AnimationLock : StateMachineBehaviour
{
    /// <summary>
    /// Compared with normalizedTime, so 0.5 means halfway through the first play of the state.
    /// </summary>
    public float LockTime = 0.5f;
    [ReadOnly]
    public string LockName = "Lock";
    public AnimationResetTriggerBase ResetTrigger;

    /// <summary>
    /// Limits the unlock to one run per entry, because normalizedTime keeps growing as the state
    /// loops and the time check would stay true.
    /// </summary>
    private bool _lockUnset;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        animator.SetBool(LockName, true);
        _lockUnset = false;
    }

    public override void OnStateUpdate(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (
            !_lockUnset
            && stateInfo.normalizedTime > LockTime
        )
        {
            if (ResetTrigger != null)
            {
                ResetTrigger.ResetTrigger(animator);
            }
            animator.SetBool(LockName, false);
            _lockUnset = true;
        }
    }

    public override void OnStateExit(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        animator.SetBool(LockName, false);
    }
}
