/*
 * Turns UI input into animator triggers while its state runs. On each update, every input selected
 * in InputToReceive that UIActions reports this frame sets a trigger of the same name, and
 * validate, move and back inputs can also play sounds. An optional animator parameter gates it by
 * recomputing Enabled from a comparison whenever a hash is set. Online, OnlyMaster limits input to
 * the master client, and subclasses override UpdateAnimator to send the triggers elsewhere, as
 * GiveInput does.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Waits for Input as defined in the Input Manager. Also plays a sound, when the sound should be played on a different object, create a virtual root in the transition and use GiveInput in that instead
/// </summary>
public class WaitInput : StateMachineBehaviour {
    public string ConditionalParameterName;

    /// <summary>
    /// Zero disables the condition check and leaves Enabled at its last value.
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

    [ReadOnly]
    public bool ParameterTypeSet;

    [EnumMask]
    public UIInput InputToReceive;

    [Tooltip("When playing online, if OnlyMaster is set, non-master players input won't be used.")]
    public bool OnlyMaster;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name. This flag gates both the
    /// validate sound and the move-select sound for the four directions.
    /// </summary>
    [FormerlySerializedAs("PlaySound")]
    public bool PlayValidateSound = true;
    /// <summary>
    /// A nonzero value picks the validate sound by ID; zero falls back to ValidateSoundEventName.
    /// </summary>
    [ReadOnly]
    public uint ValidateSoundEventNameHash;

    public string ValidateSoundEventName = "PLAY_UI_VALIDATE";
    public bool PlayBackSound = true;

    /// <summary>
    /// A nonzero value picks the back sound by ID; zero falls back to BackSoundEventName.
    /// </summary>
    [ReadOnly]
    public uint BackSoundEventNameHash;

    public string BackSoundEventName = "Play_UI_Back";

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

    private void SetTrigger(Animator animator, UIInput input) {
        // Trigger names are the UIInput member names, such as OnUpInput or BackInput.
        animator.SetTrigger(input.ToString());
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

        // Because && binds tighter than ||, this returns when the behaviour is disabled, or when
        // OnlyMaster is set and this client is in a room but is not its master. With OnlyMaster
        // off, a non-master client still acts.
        if (OnlyMaster &&
            (Photon.Pun.PhotonNetwork.InRoom &&
             !Photon.Pun.PhotonNetwork.IsMasterClient) ||
            !Enabled)
            return;

        UpdateAnimator(animator);
    }

    /// <summary>
    /// GiveInput overrides this to target another animator; this version triggers on the state's
    /// own animator.
    /// </summary>
    protected virtual void UpdateAnimator(Animator animator) {
        CheckInputAndSetTrigger(animator);
    }

    /// <summary>
    /// Inputs are tested one by one in a fixed order, so several triggers can be set in one frame.
    /// Each needs both a UIActions report and its flag in InputToReceive.
    /// </summary>
    protected void CheckInputAndSetTrigger(Animator animator) {
        if (UiActions.InputNext && InputToReceive.HasFlag(UIInput.InputNext)) {
            SetTrigger(animator, UIInput.InputNext);
            if (PlayValidateSound) {
                if (ValidateSoundEventNameHash == 0) {
                    AudioHelpers.PlaySound(ValidateSoundEventName, animator.gameObject);
                } else {
                    AudioHelpers.PlaySound(ValidateSoundEventNameHash, animator.gameObject);
                }
            }
        }

        if (UiActions.ReplayInput && InputToReceive.HasFlag(UIInput.ReplayInput)) {
            SetTrigger(animator, UIInput.ReplayInput);
        }

        if (UiActions.Up && InputToReceive.HasFlag(UIInput.OnUpInput)) {
            SetTrigger(animator, UIInput.OnUpInput);
            // The move-select sound is gated by PlayValidateSound, not by a separate flag.
            if (PlayValidateSound) {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            }
        }

        if (UiActions.Down && InputToReceive.HasFlag(UIInput.OnDownInput)) {
            SetTrigger(animator, UIInput.OnDownInput);
            if (PlayValidateSound) {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            }
        }

        if (UiActions.Left && InputToReceive.HasFlag(UIInput.OnLeftInput)) {
            SetTrigger(animator, UIInput.OnLeftInput);
            if (PlayValidateSound) {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            }
        }

        if (UiActions.Right && InputToReceive.HasFlag(UIInput.OnRightInput)) {
            SetTrigger(animator, UIInput.OnRightInput);
            if (PlayValidateSound) {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            }
        }

        if (UiActions.BackInput && InputToReceive.HasFlag(UIInput.BackInput)) {
            SetTrigger(animator, UIInput.BackInput);
            if (PlayBackSound) {
                // A zero hash falls back to playing the sound by BackSoundEventName.
                if (BackSoundEventNameHash == 0) {
                    AudioHelpers.PlaySound(BackSoundEventName, animator.gameObject);
                } else {
                    AudioHelpers.PlaySound(BackSoundEventNameHash, animator.gameObject);
                }
            }
        }

        if (UiActions.PauseInput && InputToReceive.HasFlag(UIInput.PauseInput)) {
            SetTrigger(animator, UIInput.PauseInput);
        }

        if (UiActions.AlternativeInput && InputToReceive.HasFlag(UIInput.AlternativeInput)) {
            SetTrigger(animator, UIInput.AlternativeInput);
        }

        if (UiActions.RevengeInput && InputToReceive.HasFlag(UIInput.RevengeInput)) {
            SetTrigger(animator, UIInput.RevengeInput);
        }

        if (UiActions.ShareInput && InputToReceive.HasFlag(UIInput.ShareInput)) {
            SetTrigger(animator, UIInput.ShareInput);
        }

        // AnyButtonInput comes from InControl's raw key and button state, so one press can set it
        // alongside a named input in the same frame.
        if (InControl.InputManager.AnyKeyIsPressed || InControl.InputManager.ActiveDevice.AnyButtonIsPressed) {
            if (InputToReceive.HasFlag(UIInput.AnyButtonInput)) {
                SetTrigger(animator, UIInput.AnyButtonInput);
            }
        }
    }
}
