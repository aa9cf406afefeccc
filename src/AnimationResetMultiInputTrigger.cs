/*
 * Resets several animator triggers at once, namely those named by the flags set in the Triggers
 * mask, at the points ResetRule selects. TriggerWatcher holds one of these and calls ResetTrigger
 * after a watched input is consumed, and AnimationLock can call it through the base class.
 */
using UnityEngine;

public class AnimationResetMultiInputTrigger : AnimationResetTriggerBase
{
    /// <summary>
    /// Defaults to the four directional inputs; the name of each set flag must match a trigger
    /// parameter.
    /// </summary>
    [EnumMask]
    public UIInput Triggers = UIInput.OnUpInput | UIInput.OnDownInput | UIInput.OnLeftInput | UIInput.OnRightInput;
    public ResetRule ResetRule;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (ResetRule == ResetRule.OnEnter
            || ResetRule == ResetRule.OnEnterAndExit)
        {
            ResetTrigger(animator);
        }
    }

    public override void OnStateUpdate(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (ResetRule == ResetRule.OnUpdate)
        {
            ResetTrigger(animator);
        }
    }

    public override void OnStateExit(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (ResetRule == ResetRule.OnExit
            || ResetRule == ResetRule.OnEnterAndExit)
        {
            ResetTrigger(animator);
        }
    }

    public override void ResetTrigger(Animator animator)
    {
        foreach (string triggerName in Triggers.GetMaskNames())
        {
            animator.ResetTrigger(triggerName);
        }
    }
}
