/*
 * Animator state behaviour that tells a target animator's SetAnimatorVisible component to become
 * the one visible animator, and can also set a bool parameter on that target. It acts on state
 * enter, immediately or after some frames, or on state exit. The target is found on the first
 * enter and cached: it is this animator, an ancestor a given number of levels up, or a
 * GUID-referenced object. Both callbacks do nothing while the calling animator is fully culled.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SendChangeAnimatorVisible : StateMachineBehaviour
{
    public AnimationActionTimeDelayed Time;
    [ConditionalField("Time", AnimationActionTimeDelayed.OnStateEnterAfterNFrames)]
    public int FramesToWait;
    [VisibleIf("ShowSelfAnimator", false)]
    public bool SelfAnimator = true;
    
    [VisibleIf("ShowTargetAnimator", false)]
    [GuidReference(order = 1)]
    public GuidReference TargetAnimator;
    /// <summary>
    /// Inspector rule: SelfAnimator is offered only while no target reference is set.
    /// </summary>
    public bool ShowSelfAnimator()
    {
        return TargetAnimator == null || TargetAnimator.IsEmpty;
    }
    /// <summary>
    /// TargetAnimator is offered only when neither SelfAnimator nor a parent level is in use.
    /// </summary>
    public bool ShowTargetAnimator()
    {
        return !SelfAnimator && ParentIndex == -1;
    }
    
    /// <summary>
    /// -1 means no ancestor lookup; 0 keeps this animator's own object and 2 climbs to the
    /// grandparent.
    /// </summary>
    public int ParentIndex = -1;
    
    [ConditionalField("SelfAnimator", false)]
    public string AndSetParameterName;
    /// <summary>
    /// Zero means no parameter is set; this class never assigns it from AndSetParameterName.
    /// </summary>
    [HideInInspector]
    public int AndSetParameterNameHash = 0;
    
    private Animator _targetAnimator;

    void DoSendChangeAnimatorVisible(Animator animator)
    {
        // change _targetAnimator visible but only that one
        SetAnimatorVisible setAnimatorVisible = _targetAnimator.GetComponent<SetAnimatorVisible>();
        // A missing component is logged against the calling animator's object and nothing changes.
        if (setAnimatorVisible == null)
        {
            LogHelpers.LogError("No SetAnimatorVisible on " + _targetAnimator.gameObject.name, animator.gameObject);
            return;
        }
        
        setAnimatorVisible.ChangeAnimatorVisible();
        
        if (AndSetParameterNameHash != 0)
        {
            _targetAnimator.SetBool(AndSetParameterNameHash, true);
            // Updating the target at once with this frame's delta applies the new bool now instead
            // of at its next regular update.
            _targetAnimator.Update(UnityEngine.Time.deltaTime);
        }
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // SetAnimatorVisible puts hidden animators in CullCompletely, so a hidden animator sends
        // nothing.
        if (animator.cullingMode == AnimatorCullingMode.CullCompletely)
            return;
        
        // Found once and then reused on later enters; if no branch finds an animator it stays null
        // and is searched for again on the next enter.
        if (_targetAnimator == null)
        {
            if (SelfAnimator)
            {
                _targetAnimator = animator;
            } else if (ParentIndex != -1)
            {
                var parent = animator.transform;
                for (int i = 0; i < ParentIndex && ParentIndex > 0; i++)
                {
                    parent = parent.parent;
                }
                _targetAnimator = parent.GetComponent<Animator>();
            } else if (TargetAnimator?.gameObject?.GetComponent<Animator>() != null)
            {
                _targetAnimator = TargetAnimator.gameObject.GetComponent<Animator>();
            }
        }
        
        if (Time == AnimationActionTimeDelayed.OnStateEnter)
        {
            DoSendChangeAnimatorVisible(animator);
        }
        else if (Time == AnimationActionTimeDelayed.OnStateEnterAfterNFrames)
        {
            // The coroutine runs on the first MonoBehaviour on the animator's object, so one must
            // exist there; with FramesToWait 3 it yields three frames before sending.
            animator.GetComponent<MonoBehaviour>().StartCoroutine(WaitNFrameAndDo());
        }
    }
    
    private IEnumerator WaitNFrameAndDo()
    {
        for (int i = 0; i < FramesToWait; i++)
        {
            yield return null;
        }
        // Passes the target as the log context, because the calling animator is not kept.
        DoSendChangeAnimatorVisible(_targetAnimator);
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.cullingMode == AnimatorCullingMode.CullCompletely)
            return;
        
        if (Time == AnimationActionTimeDelayed.OnStateExit)
        {
            DoSendChangeAnimatorVisible(animator);
        }
    }
}
