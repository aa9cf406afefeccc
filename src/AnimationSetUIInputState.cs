/*
 * On state enter or exit, as Time chooses, changes the animator's UIAnimatorInputManager. With
 * EnableOrDisableAll set, it switches the whole component on or off from Value; otherwise it
 * replaces the set of UI inputs the manager receives.
 */
using UnityEngine;

public class AnimationSetUIInputState : StateMachineBehaviour {
    public AnimationEffectTime Time;
    [ConditionalField(nameof(EnableOrDisableAll), true)]
    public bool Value;
    [ConditionalField(nameof(EnableOrDisableAll), false), EnumMask]
    public UIInput InputToReceive;
    public bool EnableOrDisableAll = true;
    private UIAnimatorInputManager _uiInputManager;


    private void SetUIInputManagerState() {
        if (EnableOrDisableAll) _uiInputManager.enabled = Value;
        else _uiInputManager.InputToReceive = InputToReceive;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The manager is looked up on every enter until found, even when Time is OnStateExit. The
        // exit path therefore relies on an earlier enter having cached it.
        if (_uiInputManager == null) {
            _uiInputManager = animator.GetComponent<UIAnimatorInputManager>();
        }

        if (Time == AnimationEffectTime.OnStateEnter) {
            SetUIInputManagerState();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationEffectTime.OnStateExit) {
            SetUIInputManagerState();
        }
    }
}
