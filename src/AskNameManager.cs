using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// While enabled, builds a name from the keys typed on the keyboard (Backspace erases): Return (or the device's
/// validate-name button) validates, Escape (or the device's back button on an empty name) cancels; then it disables
/// itself and calls back.
/// </summary>
public class AskNameManager : MonoBehaviour
{
    /// <summary>
    /// Optional: its AskingName bool is true while asking.
    /// </summary>
    public Animator Animator;

    /// <summary>
    /// These KeyCodes equal their ASCII codes, so a cast gives the character, with letters in lower
    /// case. Keypad digits are mapped separately.
    /// </summary>
    private static readonly KeyCode[] s_printableKeys = ((KeyCode[])Enum.GetValues(typeof(KeyCode)))
        .Where(k => (k >= KeyCode.Space && k <= KeyCode.Z) || (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9))
        .ToArray();

    private string _name = string.Empty;
    private int _enabledFrame = -1;

    public UIAction Device { get; set; }
    public Action<string> AskValidated { get; set; }
    public Action AskCancelled { get; set; }

    private void OnEnable()
    {
        _name = string.Empty;
        // Recorded so the frame that enabled this ignores input.
        _enabledFrame = Time.frameCount;
        if (Animator != null)
            Animator.SetBool("AskingName", true);
    }

    private void OnDisable()
    {
        if (Animator != null)
            Animator.SetBool("AskingName", false);
    }

    private void Update()
    {
        // The press that opened the question must not answer it.
        if (Time.frameCount == _enabledFrame)
            return;

        if (Input.GetKeyDown(KeyCode.Backspace) && _name.Length > 0)
        {
            // Backspace is handled before this frame's typed characters.
            _name = _name.Substring(0, _name.Length - 1);
        }
        foreach (char c in TypedCharacters())
        {
            // Leading spaces are dropped.
            if (_name.Length > 0 || c != ' ')
                _name += c;
        }

        // Escape always cancels, and is checked before validation. The device back button cancels
        // only while the name is empty.
        if (Input.GetKeyDown(KeyCode.Escape) || (Device != null && Device.BackInput.WasPressed && _name.Length == 0))
        {
            Finish(false);
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)
                 || (Device != null && Device.ValidateNewNameInput.WasPressed))
        {
            // A blank or all-space name is ignored, and asking goes on.
            if (_name.Trim().Length > 0)
                Finish(true);
        }
    }

    /// <summary>
    /// The printable characters whose key went down this frame (letters in upper case while Shift is held).
    /// </summary>
    private static IEnumerable<char> TypedCharacters()
    {
        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        foreach (KeyCode key in s_printableKeys)
        {
            if (!Input.GetKeyDown(key))
                continue;
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
                yield return (char)('0' + (key - KeyCode.Keypad0));
            else if (key >= KeyCode.A && key <= KeyCode.Z && shift)
                yield return char.ToUpperInvariant((char)key);
            else
                yield return (char)key;
        }
    }

    private void Finish(bool validated)
    {
        // Trimmed before disabling, since OnEnable clears the name on reuse.
        string name = _name.Trim();
        // Disabled before the callbacks, so a callback may enable it again for a new question.
        enabled = false;
        if (validated)
            AskValidated?.Invoke(name);
        else
            AskCancelled?.Invoke();
    }
}
