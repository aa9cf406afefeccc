/*
 * Turns the UI actions read each frame from UIActions into animator triggers named after UIInput
 * values, limited to the flags set in InputToReceive, with optional validate and navigation
 * sounds. With OnlyMaster set, Photon room clients other than the master skip input. A static
 * frame stamp shared by all instances lets only the first one that sees InputNext on a frame fire
 * it. UIInputExtensions lists the single flags set in a UIInput mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using Photon.Pun;
using UnityEngine;

[Serializable]
public class UIAnimatorInputManager : MonoBehaviour
{
    public bool PlaySound = true;
    [ConditionalReadOnly]
    public Animator Animator;

    [EnumMask]
    public UIInput InputToReceive;

    /// <summary>
    /// This restriction applies only inside a Photon room; offline or outside a room, every
    /// instance handles input.
    /// </summary>
    public bool OnlyMaster;

    private UIActions _uiActions;
    /// <summary>
    /// Shared by every instance, this holds the frame on which InputNext was last consumed. It
    /// starts at -1 so the first frame never matches.
    /// </summary>
    private static int s_frame = -1;

    private void Start()
    {
        _uiActions = UIActions.Instance;
    }

    /// <summary>
    /// Trigger names come from the enum's ToString, so each animator parameter must be named
    /// exactly like its UIInput value. TriggerWatcher listeners receive the same name.
    /// </summary>
    private void SetTrigger(UIInput input)
    {
        var triggerName = input.ToString();
        Animator.SetTrigger(triggerName);
        TriggerWatcher.InputTriggered?.Invoke(triggerName);
    }

    private void Update()
    {
        if (OnlyMaster && PhotonNetwork.InRoom && !PhotonNetwork.IsMasterClient)
        {
            return;
        }

        if (_uiActions.InputNext && InputToReceive.HasFlag(UIInput.InputNext))
        {
            // A second instance that sees InputNext on the same frame logs an error and does not
            // trigger, so one press advances only one animator.
            if (Time.frameCount == s_frame)
            {
                LogHelpers.LogError("2 Animators receiving InputNext are active on the same frame!", Animator);
            }
            else
            {
                s_frame = Time.frameCount;
                SetTrigger(UIInput.InputNext);
                if (PlaySound)
                {
                    AudioHelpers.PlaySound(WwiseID.PLAY_UI_VALIDATE, gameObject);
                }
            }
        }

        // Replay, back, pause, alternative and revenge triggers play no sound, unlike validate and
        // the directional moves.
        if (_uiActions.ReplayInput && InputToReceive.HasFlag(UIInput.ReplayInput))
        {
            SetTrigger(UIInput.ReplayInput);
        }

        if (_uiActions.Up && InputToReceive.HasFlag(UIInput.OnUpInput))
        {
            SetTrigger(UIInput.OnUpInput);
            if (PlaySound)
            {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, gameObject);
            }
        }

        if (_uiActions.Down && InputToReceive.HasFlag(UIInput.OnDownInput))
        {
            SetTrigger(UIInput.OnDownInput);
            if (PlaySound)
            {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, gameObject);
            }
        }

        if (_uiActions.Left && InputToReceive.HasFlag(UIInput.OnLeftInput))
        {
            SetTrigger(UIInput.OnLeftInput);
            if (PlaySound)
            {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, gameObject);
            }
        }

        if (_uiActions.Right && InputToReceive.HasFlag(UIInput.OnRightInput))
        {
            SetTrigger(UIInput.OnRightInput);
            if (PlaySound)
            {
                AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, gameObject);
            }
        }

        if (_uiActions.BackInput && InputToReceive.HasFlag(UIInput.BackInput))
        {
            SetTrigger(UIInput.BackInput);
        }

        if (_uiActions.PauseInput && InputToReceive.HasFlag(UIInput.PauseInput))
        {
            SetTrigger(UIInput.PauseInput);
        }

        if (_uiActions.AlternativeInput && InputToReceive.HasFlag(UIInput.AlternativeInput))
        {
            SetTrigger(UIInput.AlternativeInput);
        }

        if (_uiActions.RevengeInput && InputToReceive.HasFlag(UIInput.RevengeInput))
        {
            SetTrigger(UIInput.RevengeInput);
        }

        // Any keyboard key or any button on the active InControl device fires AnyButtonInput, in
        // addition to any specific trigger the same press already set this frame.
        if (InputManager.AnyKeyIsPressed || InputManager.ActiveDevice.AnyButtonIsPressed)
        {
            if (InputToReceive.HasFlag(UIInput.AnyButtonInput))
            {
                SetTrigger(UIInput.AnyButtonInput);
            }
        }
    }
}

/// <summary>
/// Unpacks a UIInput mask into the single flags it contains.
/// </summary>
public static class UIInputExtensions
{
    public static IEnumerable<string> GetMaskNames(this UIInput input)
    {
        return GetMaskValues(input).Select(v => v.ToString());
    }

    /// <summary>
    /// Yields each checked value that HasFlag finds, in the order checked. Only these twelve values
    /// can be reported, so other bits in the mask produce nothing.
    /// </summary>
    public static IEnumerable<UIInput> GetMaskValues(this UIInput input)
    {
        if (input.HasFlag(UIInput.OnUpInput))
        {
            yield return UIInput.OnUpInput;
        }

        if (input.HasFlag(UIInput.OnDownInput))
        {
            yield return UIInput.OnDownInput;
        }

        if (input.HasFlag(UIInput.OnLeftInput))
        {
            yield return UIInput.OnLeftInput;
        }

        if (input.HasFlag(UIInput.OnRightInput))
        {
            yield return UIInput.OnRightInput;
        }

        if (input.HasFlag(UIInput.InputNext))
        {
            yield return UIInput.InputNext;
        }

        if (input.HasFlag(UIInput.ReplayInput))
        {
            yield return UIInput.ReplayInput;
        }

        if (input.HasFlag(UIInput.PauseInput))
        {
            yield return UIInput.PauseInput;
        }

        if (input.HasFlag(UIInput.BackInput))
        {
            yield return UIInput.BackInput;
        }

        if (input.HasFlag(UIInput.AnyButtonInput))
        {
            yield return UIInput.AnyButtonInput;
        }

        if (input.HasFlag(UIInput.AlternativeInput))
        {
            yield return UIInput.AlternativeInput;
        }

        if (input.HasFlag(UIInput.DeleteProfile))
        {
            yield return UIInput.DeleteProfile;
        }

        if (input.HasFlag(UIInput.RevengeInput))
        {
            yield return UIInput.RevengeInput;
        }
    }
}
