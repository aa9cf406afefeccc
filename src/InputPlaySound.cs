/*
 * Plays a UI sound when one of the selected UI inputs is seen while its state runs, without
 * setting any trigger. On each update an optional animator parameter can gate it: when a
 * conditional parameter hash is set, the parameter is compared with CompareValue or
 * CompareValueBool, and Enabled follows the result. The input checks mirror WaitInput's, so
 * several matching inputs in one frame play the sound once for each.
 */
using UnityEngine;

public class InputPlaySound : StateMachineBehaviour {
    public string ConditionalParameterName;

    /// <summary>
    /// Zero means no condition, and Enabled then keeps its last value.
    /// </summary>
    [HideInInspector]
    public int ConditionalParameterNameHash;

    /// <summary>
    /// Hidden from the inspector. The default Trigger falls to the default case, so the condition
    /// always passes.
    /// </summary>
    [SerializeField, HideInInspector]
    private AnimatorControllerParameterType _type = AnimatorControllerParameterType.Trigger;

    public float CompareValue;
    public bool CompareValueBool = true;

    [ReadOnly]
    public bool Enabled = true;

    [EnumMask]
    public UIInput InputToReceive;

    /// <summary>
    /// PlaySound passes this hash, not SoundEventName, to AudioHelpers.
    /// </summary>
    [ReadOnly, SerializeField]
    private uint SoundEventNameHash;

    public string SoundEventName = "PLAY_UI_VALIDATE";

    private static UIActions _uiActions;

    /// <summary>
    /// Caches the UIActions singleton in a static field shared by all instances; it is fetched
    /// again only while the cache is null.
    /// </summary>
    private static UIActions UiActions {
        get {
            if (_uiActions == null) {
                _uiActions = UIActions.Instance;
            }

            return _uiActions;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (ConditionalParameterNameHash != 0) {
            Enabled = ComputeEnableState();

            bool ComputeEnableState() {
                switch (_type) {
                    case AnimatorControllerParameterType.Float:
                        var f = animator.GetFloat(ConditionalParameterNameHash);
                        // Floats count as equal when they differ by less than PMaths.Epsilon.
                        return Mathf.Abs(f - CompareValue) < PMaths.Epsilon;
                    case AnimatorControllerParameterType.Int:
                        var i = animator.GetInteger(ConditionalParameterNameHash);
                        // CompareValue is truncated toward zero, so 2.7 compares as 2.
                        return i == (int) CompareValue;
                    case AnimatorControllerParameterType.Bool:
                        var b = animator.GetBool(ConditionalParameterNameHash);
                        return b == CompareValueBool;
                    // Trigger and any other type leave the state enabled.
                    default: return true;
                }
            }
        }

        if (!Enabled)
            return;

        UpdateAnimator(animator);
    }

    /// <summary>
    /// Overridable hook; this version checks input against the state's own animator.
    /// </summary>
    protected virtual void UpdateAnimator(Animator animator) {
        CheckInputAndSetTrigger(animator);
    }

    private void PlaySound(Animator animator) {
        AudioHelpers.PlaySound(SoundEventNameHash, animator.gameObject);
    }

    /// <summary>
    /// Each input is checked on its own in a fixed order. The any-button check at the end can fire
    /// in the same frame as a named input.
    /// </summary>
    protected void CheckInputAndSetTrigger(Animator animator) {
        if (UiActions.InputNext && InputToReceive.HasFlag(UIInput.InputNext)) {
            PlaySound(animator);
        }

        if (UiActions.ReplayInput && InputToReceive.HasFlag(UIInput.ReplayInput)) {
            PlaySound(animator);
        }

        if (UiActions.Up && InputToReceive.HasFlag(UIInput.OnUpInput)) {
            PlaySound(animator);
        }

        if (UiActions.Down && InputToReceive.HasFlag(UIInput.OnDownInput)) {
            PlaySound(animator);
        }

        if (UiActions.Left && InputToReceive.HasFlag(UIInput.OnLeftInput)) {
            PlaySound(animator);
        }

        if (UiActions.Right && InputToReceive.HasFlag(UIInput.OnRightInput)) {
            PlaySound(animator);
        }

        if (UiActions.BackInput && InputToReceive.HasFlag(UIInput.BackInput)) {
            PlaySound(animator);
        }

        if (UiActions.PauseInput && InputToReceive.HasFlag(UIInput.PauseInput)) {
            PlaySound(animator);
        }

        if (UiActions.AlternativeInput && InputToReceive.HasFlag(UIInput.AlternativeInput)) {
            PlaySound(animator);
        }

        if (UiActions.RevengeInput && InputToReceive.HasFlag(UIInput.RevengeInput)) {
            PlaySound(animator);
        }

        if (UiActions.ShareInput && InputToReceive.HasFlag(UIInput.ShareInput)) {
            PlaySound(animator);
        }

        // Raw keyboard or active-device button state, read from InControl rather than UIActions.
        if (InControl.InputManager.AnyKeyIsPressed || InControl.InputManager.ActiveDevice.AnyButtonIsPressed) {
            if (InputToReceive.HasFlag(UIInput.AnyButtonInput)) {
                PlaySound(animator);
            }
        }
    }
}
