/*
 * Forwards EventName and EventParameters to the IAnimationEventReceiver on the animator's
 * GameObject, at state enter or exit as SendTime selects. The current AnimatorStateInfo is passed
 * along, so the receiver can tell which state sent the event.
 */
using UnityEngine;

public class AnimationEventSender : StateMachineBehaviour
{
    public AnimationActionTime SendTime;
    public string EventName;
    public string[] EventParameters;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (SendTime == AnimationActionTime.OnStateEnter)
            animator.GetComponent<IAnimationEventReceiver>().OnAnimationEventReceived(stateInfo, EventName, EventParameters);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (SendTime == AnimationActionTime.OnStateExit)
            animator.GetComponent<IAnimationEventReceiver>().OnAnimationEventReceived(stateInfo, EventName, EventParameters);
    }
}
