/*
 * Implemented by objects that are told when an animator state is exited, along with that state's
 * info.
 */
using UnityEngine;

public interface IAnimationExitedReceiver
{
    void AnimationExited(AnimatorStateInfo stateInfo);
}
