/*
 * Sets Trigger on every update once the state's normalized time passes TimeOut, where 1 is one
 * full play of the state.
 */
using UnityEngine;

public class AnimationTriggerTimeOut : StateMachineBehaviour {
    public string Trigger;
    public float TimeOut;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (stateInfo.normalizedTime > TimeOut) {
            animator.SetTrigger(Trigger);
        }
    }
}
