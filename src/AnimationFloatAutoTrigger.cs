/*
 * Fires animator triggers when watched float parameters cross zero while the state is active. Each
 * entry keeps the previous value and whether its ChangeCondition matched on the last update. A
 * trigger is set only when the match goes from false to true, and the previous value is refreshed
 * every update. ChangeConditionExtensions.MatchCondition tests for the sign crossing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationFloatAutoTrigger : StateMachineBehaviour
{
    [Serializable]
    public struct ParamPair
    {
        public string Float;
        public ChangeCondition ChangeCondition;
        public string Trigger;
    }

    public List<ParamPair> Parameters;

    private List<bool> _parametersStates;
    private List<float> _prevValues;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo animatorStateInfo,
        int layerIndex
    )
    {
        _parametersStates = new List<bool>();
        _prevValues = new List<float>();
        for (int i = 0; i < Parameters.Count; i++)
        {
            // With a previous value of 0 neither crossing can match, so every entry starts with a
            // false state and the value read at entry only seeds _prevValues.
            int prevValue = 0;
            float value = animator.GetFloat(Parameters[i].Float);
            _parametersStates.Add(
                Parameters[i].ChangeCondition.MatchCondition(prevValue, value)
            );
            _prevValues.Add(value);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0; i < _parametersStates.Count; i++)
        {
            float value = animator.GetFloat(Parameters[i].Float);
            bool newCondition = Parameters[i].ChangeCondition.MatchCondition(
                _prevValues[i],
                value
            );
            if (newCondition != _parametersStates[i])
            {
                // A match lasts only for the update in which the crossing happens, so the state
                // drops back to false on the next update and each crossing fires once.
                if (newCondition)
                {
                    animator.SetTrigger(Parameters[i].Trigger);
                }
                _parametersStates[i] = newCondition;
            }
            _prevValues[i] = value;
        }
    }
}

public static class ChangeConditionExtensions
{

    /// <summary>
    /// Matches only a strict sign change: BecomeInferior needs prev &gt; 0 and value &lt; 0, as 0.3
    /// then -0.1, while a path that touches exactly 0, such as 0.5 to 0 to -0.5, never matches.
    /// </summary>
    public static bool MatchCondition(
        this ChangeCondition condition,
        float prevValue,
        float value
    )
    {
        if (condition == ChangeCondition.BecomeInferior
            && value < 0
            && prevValue > 0)
        {
            return true;
        }
        if (condition == ChangeCondition.BecomeSuperior
            && value > 0
            && prevValue < 0)
        {
            return true;
        }
        return false;
    }
}
