using System;

/// <summary>
/// Menu inputs. Each member name is also the name of the Animator trigger it sets (see UIAnimatorInputManager).
/// </summary>
[Flags]
public enum UIInput
{
    /// <summary>
    /// Distinct bits so one mask can hold several inputs; renaming a member renames its trigger.
    /// </summary>
    OnUpInput = 1 << 0,
    OnDownInput = 1 << 1,
    OnLeftInput = 1 << 2,
    OnRightInput = 1 << 3,
    InputNext = 1 << 4,
    ReplayInput = 1 << 5,
    PauseInput = 1 << 6,
    BackInput = 1 << 7,
    AnyButtonInput = 1 << 8,
    AlternativeInput = 1 << 9,
    DeleteProfile = 1 << 10,
    RevengeInput = 1 << 11,
    ShareInput = 1 << 12
}
