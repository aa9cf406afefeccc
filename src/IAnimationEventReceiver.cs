/*
 * Implemented by objects that receive named animator events, each with string parameters and the
 * current state info.
 */
using UnityEngine;

public interface IAnimationEventReceiver
{
    void OnAnimationEventReceived(AnimatorStateInfo stateInfo, string eventName, string[] eventParameters);
}
