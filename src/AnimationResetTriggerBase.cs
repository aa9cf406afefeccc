/*
 * A common base that lets callers such as AnimationLock reset triggers without knowing which
 * subclass they hold.
 */
using UnityEngine;

public abstract class AnimationResetTriggerBase : StateMachineBehaviour
{
    public abstract void ResetTrigger(Animator animator);
}
