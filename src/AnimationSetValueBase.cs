/*
 * Base for behaviours that push a value onto a GameObject at state entry, on each update or at
 * exit. OnStateEnter resolves the target once, either the animator's own GameObject or the one
 * behind the GuidReference. The subclass's SetValue then works on _targetGameObject.
 */
using UnityEngine;

public abstract class AnimationSetValueBase<T> : StateMachineBehaviour
{
    public AnimationEffectTime Time;
    public T Value;

    [VisibleIf("ShowSelfGameObject", false)]
    public bool SelfGameObject;
    [ConditionalField("SelfGameObject", false, order = 0)]
    [GuidReference(order = 1)]
    public GuidReference TargetGameObject;
    protected GameObject _targetGameObject;

    protected abstract void SetValue();

    public bool ShowSelfGameObject()
    {
        return TargetGameObject == null || TargetGameObject.IsEmpty;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Cached after the first entry, so later changes to SelfGameObject or to the reference
        // have no effect on this instance.
        if (_targetGameObject == null)
        {
            if (SelfGameObject)
            {
                _targetGameObject = animator.gameObject;
            }
            else
            {
                _targetGameObject = TargetGameObject.gameObject;
            }
        }
        if (Time == AnimationEffectTime.OnStateEnter)
        {
            SetValue();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateUpdate)
        {
            SetValue();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateExit)
        {
            SetValue();
        }
    }
}
