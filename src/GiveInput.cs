/*
 * Variant of WaitInput that reads UI input while its own state runs but sets the resulting
 * triggers on another animator. That animator is found through a GUID reference on state enter and
 * cached. Until one is found, input is ignored.
 */
using UnityEngine;

public class GiveInput : WaitInput {
    [GuidReference(order = 1)]
    public GuidReference TargetAnimator;

    private Animator _targetAnimator;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Resolution is tried again on each enter until it succeeds.
        if (_targetAnimator == null && TargetAnimator?.gameObject?.GetComponent<Animator>() != null) {
            _targetAnimator = TargetAnimator.gameObject.GetComponent<Animator>();
        }
    }

    protected override void UpdateAnimator(Animator animator) {
        if (_targetAnimator != null) {
            CheckInputAndSetTrigger(_targetAnimator);
        }
    }
}
