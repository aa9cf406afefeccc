/*
 * Holds an animator bool parameter true for a set number of state updates. Entering the state sets
 * the bool and reloads the countdown, and the bool is cleared once the countdown reaches zero or
 * the state exits.
 */
using UnityEngine;

public class AnimationLockForFrames:StateMachineBehaviour
{
    public uint FrameCount=1;

    [ReadOnly]
    public string LockParameterName = "Lock";
    private uint _frameCount;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        _frameCount = FrameCount;
        animator.SetBool(LockParameterName, true);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The counter is unsigned, so the check below only tests for zero. With FrameCount 1, the
        // first update brings the count to 0 and clears the lock.
        if (_frameCount > 0)
            _frameCount--;
        if(_frameCount <= 0)
            animator.SetBool(LockParameterName, false);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool(LockParameterName, false);
    }
}
