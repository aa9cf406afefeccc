/*
 * Sets an animator bool for LockTime seconds of game time whenever the static TriggerLock action
 * is invoked while this state is active. Each instance subscribes its Lock on entry and removes it
 * on exit, and OnStateUpdate clears the bool once that time has passed.
 */
using System;
using UnityEngine;

public class AnimationLockTime : StateMachineBehaviour
{
    /// <summary>
    /// Static, so a single invoke starts the lock in every active instance; TriggerWatcher invokes
    /// it.
    /// </summary>
    public static Action<Animator> TriggerLock;
    public float LockTime = 0.5f;
    [ReadOnly]
    public string LockName = "Lock";

    private float _lockStartTime;
    private bool _locking;

    public void Lock(Animator animator)
    {
        _lockStartTime = Time.time;
        _locking = true;
        animator.SetBool(LockName, true);
    }

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        TriggerLock += Lock;
    }

    public override void OnStateUpdate(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (_locking
            && Time.time - _lockStartTime > LockTime)
        {
            animator.SetBool(LockName, false);
            _locking = false;
        }
    }

    public override void OnStateExit(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        TriggerLock -= Lock;
    }
}
