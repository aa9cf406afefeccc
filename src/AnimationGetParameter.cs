/*
 * Copies the animator parameter named ParameterName from a source animator into the animator
 * running this state, at enter, on each update or at exit as Time selects. The source is resolved
 * on the first enter: the running animator when SelfAnimator is set, otherwise the Animator on the
 * object behind the TargetAnimator GUID reference. It is then cached for later calls. The type
 * argument T picks the getter and setter pair for bool, int or float; any other T copies nothing.
 */
using MyBox;
using UnityEngine;

/// <summary>
/// Get parameter from one animator to another animator.
/// </summary>
public abstract class AnimationGetParameter<T> : StateMachineBehaviour
{
    public AnimationEffectTime Time;

    [VisibleIf(nameof(ShowSelfAnimator), false)] public bool SelfAnimator = true;

    public string ParameterName;

    [ConditionalField(nameof(SelfAnimator), false, order = 0)]
    [GuidReference(order = 1)]
    public GuidReference TargetAnimator;

    private Animator _targetAnimator;

    public bool ShowSelfAnimator()
    {
        return TargetAnimator == null || TargetAnimator.IsEmpty;
    }

    private void GetValue(Animator animator)
    {
#pragma warning disable G0001 // Do not use System.Object.GetType()
        // typeof(T) is fixed for each closed generic type, so AnimationGetBoolParameter only ever
        // takes this bool branch.
        if (typeof(T) == typeof(bool))
#pragma warning restore G0001 // Do not use System.Object.GetType()
        {
            var value = _targetAnimator.GetBool(ParameterName);
            animator.SetBool(ParameterName, value);
        }
        else
#pragma warning disable G0001 // Do not use System.Object.GetType()
            if(typeof(T) == typeof(int))
#pragma warning restore G0001 // Do not use System.Object.GetType()
        {
            var value = _targetAnimator.GetInteger(ParameterName);
            animator.SetInteger(ParameterName, value);
        }
        else
#pragma warning disable G0001 // Do not use System.Object.GetType()
            if(typeof(T) == typeof(float))
#pragma warning restore G0001 // Do not use System.Object.GetType()
        {
            var value = _targetAnimator.GetFloat(ParameterName);
            animator.SetFloat(ParameterName, value);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The source is resolved only here, on enter. Unity calls enter before update and exit, so
        // the cache is set by the time those timings run.
        if (_targetAnimator == null)
        {
            if (SelfAnimator)
                _targetAnimator = animator;
            else
                _targetAnimator = TargetAnimator.gameObject.GetComponent<Animator>();
        }

        if (Time == AnimationEffectTime.OnStateEnter)
            GetValue(animator);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateUpdate)
            GetValue(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateExit)
            GetValue(animator);
    }
}
