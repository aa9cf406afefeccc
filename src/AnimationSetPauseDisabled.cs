/*
 * Writes Value into the PauseDisabled bool of the UI manager's animator at state enter or exit, as
 * Time selects. The animator running this state is left unchanged.
 */
using UnityEngine;

/// <summary>
/// Disable or enable the pause.
/// </summary>
public class AnimationSetPauseDisabled : StateMachineBehaviour
{
    public AnimationActionTime Time;

    public bool Value;

    private void SetPauseDisabledState()
    {
        UIManager.Instance.Animator.SetBool(AnimatorConsts.PauseDisabled, Value);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            SetPauseDisabledState();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            SetPauseDisabledState();
    }
}
