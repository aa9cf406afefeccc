/*
 * Resets the animator trigger whose name is the string form of the chosen UIInput value, at state
 * entry, on every update or at exit as ResetRule selects; OnEnterAndExit resets at both ends.
 * Other behaviours can also call ResetTrigger through the base class, as AnimationLock does.
 */
using UnityEngine;

public class AnimationResetInputTrigger : AnimationResetTriggerBase
{
    public UIInput Trigger = UIInput.InputNext;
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
        // The parameter name must equal the enum member's name, for example InputNext.
        animator.ResetTrigger(Trigger.ToString());
    }
}
