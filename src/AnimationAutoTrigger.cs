/*
 * Fires animator triggers when watched bool parameters flip while the state is active.
 * OnStateEnter snapshots each configured bool. Each OnStateUpdate then compares the current value
 * with that snapshot and calls SetTrigger when the direction of the flip matches the pair's
 * TriggerType, then stores the new value. The TriggerTypeExtensions helpers decide which
 * directions count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TriggerTypeExtensions
{
    /// <summary>
    /// True for BecomesTrue and Both, so a false-to-true flip fires for either of them; ToFalse
    /// mirrors this for true-to-false flips.
    /// </summary>
    public static bool ToTrue(this AnimationAutoTrigger.TriggerType type)
    {
        return type == AnimationAutoTrigger.TriggerType.BecomesTrue
            || type == AnimationAutoTrigger.TriggerType.Both;
    }

    public static bool ToFalse(this AnimationAutoTrigger.TriggerType type)
    {
        return type == AnimationAutoTrigger.TriggerType.BecomesFalse
            || type == AnimationAutoTrigger.TriggerType.Both;
    }
}

public class AnimationAutoTrigger : StateMachineBehaviour
{
    [Serializable]
    public struct ParamPair
    {
        public string Bool;
        public TriggerType Logic;
        public string Trigger;
    }
    public enum TriggerType
    {
        BecomesTrue, BecomesFalse, Both
    }

    public List<ParamPair> Parameters;

    /// <summary>
    /// Holds the last seen value for each entry of Parameters, in the same order, and is rebuilt on
    /// every state entry, so flips made before entry are not reported.
    /// </summary>
    private List<bool> _parametersStates;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo animatorStateInfo,
        int layerIndex
    )
    {
        _parametersStates = new List<bool>();
        for (int i = 0; i < Parameters.Count; i++)
        {
            _parametersStates.Add(animator.GetBool(Parameters[i].Bool));
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The loop is bounded by the snapshot count, so entries added to Parameters after entry
        // are not watched until the state is entered again.
        for (int i = 0; i < _parametersStates.Count; i++)
        {
            bool parameterState = animator.GetBool(Parameters[i].Bool);
            if (parameterState != _parametersStates[i])
            {
                if (parameterState
                    && Parameters[i].Logic.ToTrue())
                {
                    animator.SetTrigger(Parameters[i].Trigger);
                }
                else if (!parameterState
                    && Parameters[i].Logic.ToFalse())
                {
                    animator.SetTrigger(Parameters[i].Trigger);
                }
                // Stored even when no trigger fires, so a BecomesTrue pair that falls back to
                // false is absorbed and its next rise fires again.
                _parametersStates[i] = parameterState;
            }
        }
    }
}
