/*
 * Advances a menu with the InputNext trigger only when ItemValidator reports every item valid, and
 * plays the validate sound. An invalid attempt lets ItemValidator play its rejection instead. An
 * optional animator parameter gates it on each update, as in WaitInput. In a Photon room only the
 * master client acts.
 */
using UnityEngine;

public class ItemValidationInputNext : StateMachineBehaviour {
    [ReadOnly]
    public uint ValidateSoundEventNameHash;

    public string ConditionalParameterName;

    /// <summary>
    /// Zero disables the condition check and leaves Enabled at its last value.
    /// </summary>
    [HideInInspector]
    public int ConditionalParameterNameHash;

    [SerializeField, HideInInspector]
    private AnimatorControllerParameterType _type = AnimatorControllerParameterType.Trigger;

    public float CompareValue;
    public bool CompareValueBool = true;

    [ReadOnly]
    public bool ParameterTypeSet;

    [ReadOnly]
    public bool Enabled = true;

    public string ValidateSoundEventName = "PLAY_UI_VALIDATE";

    private static UIActions _uiActions;

    private static UIActions UiActions {
        get {
            if (_uiActions == null) {
                _uiActions = UIActions.Instance;
            }

            return _uiActions;
        }
    }

    private void SetTrigger(Animator animator, UIInput input) {
        // The trigger name is the enum member's name, so InputNext sets a trigger named InputNext.
        var trigger = $"{input.ToString()}";
        animator.SetTrigger(trigger);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (ConditionalParameterNameHash != 0) {
            Enabled = ComputeEnableState();

            bool ComputeEnableState() {
                switch (_type) {
                    case AnimatorControllerParameterType.Float:
                        var f = animator.GetFloat(ConditionalParameterNameHash);
                        // Floats match when they are within 0.00001 of CompareValue.
                        return Mathf.Abs(f - CompareValue) < 1e-05f;
                    case AnimatorControllerParameterType.Int:
                        var i = animator.GetInteger(ConditionalParameterNameHash);
                        return i == (int) CompareValue;
                    case AnimatorControllerParameterType.Bool:
                        var b = animator.GetBool(ConditionalParameterNameHash);
                        return b == CompareValueBool;
                    default: return true;
                }
            }
        }

        // Because && binds tighter than ||, this returns when a non-master client is in a room, or
        // when the behaviour is disabled. Outside a room, any enabled client reaches
        // UpdateAnimator.
        if (Photon.Pun.PhotonNetwork.InRoom &&
            !Photon.Pun.PhotonNetwork.IsMasterClient ||
            !Enabled)
            return;

        UpdateAnimator(animator);
    }

    protected virtual void UpdateAnimator(Animator animator) {
        CheckInputAndSetTrigger(animator);
    }

    protected void CheckInputAndSetTrigger(Animator animator) {
        // Only InputNext is handled here; no other UI input sets a trigger.
        if (UiActions.InputNext) {
            if(ItemValidator.Instance.AllValid) {
                SetTrigger(animator, UIInput.InputNext);
                if (ValidateSoundEventNameHash == 0) {
                    AudioHelpers.PlaySound(ValidateSoundEventName, animator.gameObject);
                } else {
                    AudioHelpers.PlaySound(ValidateSoundEventNameHash, animator.gameObject);
                }
            }
            else ItemValidator.Instance.PlayInvalid();
        }
    }
}
