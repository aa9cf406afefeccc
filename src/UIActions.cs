/*
 * Merges the menu input of each attached InControl device, and of the keyboard when the game
 * config allows it, into flags that the rest of the menu reads. Update runs at most once per
 * frame: it clears every flag, refreshes the per-device sets (destroying those of detached
 * devices, creating ones for new devices), then ORs each set's state in, so a press on any device
 * raises the flag. All flags but DeleteProfileIsPressed come from WasPressed and last one frame.
 */
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;

/// <summary>
/// Menu input of every device and the keyboard merged into one-frame "was pressed" flags (DeleteProfileIsPressed is held).
/// <see cref="Update"/> runs once a frame (UIInputManager); it keeps one <see cref="UIAction"/> set per attached device.
/// </summary>
public class UIActions
{
    private static UIActions s_instance;

    private readonly Dictionary<InputDevice, UIAction> _deviceActions = new Dictionary<InputDevice, UIAction>();
    private UIAction _keyboardActions;
    /// <summary>
    /// Starts at -1 so the first Update always runs.
    /// </summary>
    private int _updatedFrame = -1;

    public static UIActions Instance
    {
        // Built on first read; assigning null makes the next read build a new instance.
        get => s_instance ?? (s_instance = new UIActions());
        set => s_instance = value;
    }

    public bool InputNext { get; private set; }
    public bool ReplayInput { get; private set; }
    public bool BackInput { get; private set; }
    public bool PauseInput { get; private set; }
    public bool AlternativeInput { get; private set; }
    public bool RevengeInput { get; private set; }
    public bool ShareInput { get; private set; }
    public bool DeleteProfile { get; private set; }
    public bool DeleteProfileIsPressed { get; private set; }
    public bool Left { get; private set; }
    public bool Right { get; private set; }
    public bool Up { get; private set; }
    public bool Down { get; private set; }

    public void Update()
    {
        // Later calls in the same frame keep the flags of the first call.
        if (_updatedFrame == Time.frameCount)
            return;
        _updatedFrame = Time.frameCount;

        // Cleared first so a flag true last frame stays true only if some set reports it again.
        InputNext = ReplayInput = BackInput = PauseInput = AlternativeInput = RevengeInput = ShareInput = false;
        DeleteProfile = DeleteProfileIsPressed = Left = Right = Up = Down = false;

        foreach (var action in UpdatedActionSets())
        {
            action.Update();
            InputNext |= action.InputNext.WasPressed;
            ReplayInput |= action.ReplayInput.WasPressed;
            BackInput |= action.BackInput.WasPressed;
            PauseInput |= action.PauseInput.WasPressed;
            // Either bumper raises AlternativeInput.
            AlternativeInput |= action.LeftBumpInput.WasPressed || action.RightBumpInput.WasPressed;
            RevengeInput |= action.RevengeInput.WasPressed;
            ShareInput |= action.ShareInput.WasPressed;
            DeleteProfile |= action.DeleteProfile.WasPressed;
            DeleteProfileIsPressed |= action.DeleteProfile.IsPressed;
            Left |= action.LeftWasPressed;
            Right |= action.RightWasPressed;
            Up |= action.UpWasPressed;
            Down |= action.DownWasPressed;
        }
    }

    /// <summary>
    /// One set per attached device (sets of detached devices are destroyed) plus the keyboard's when allowed.
    /// </summary>
    private IEnumerable<UIAction> UpdatedActionSets()
    {
        var references = ScriptableObjectReferences.Instance;
        // Without the config no set is created or updated, so every flag stays false this frame.
        if (references == null || references.GlobalGameConfig == null)
            return Enumerable.Empty<UIAction>();

        var devices = InputManager.Devices;
        // ToList copies the detached keys first, since removing from the dictionary while
        // enumerating its Keys would throw.
        foreach (var detached in _deviceActions.Keys.Where(d => !devices.Contains(d)).ToList())
        {
            _deviceActions[detached].Destroy();
            _deviceActions.Remove(detached);
        }
        foreach (var device in devices.Where(d => d != null && !_deviceActions.ContainsKey(d)))
        {
            _deviceActions[device] = new UIAction(device);
        }

        // The keyboard set is created once, the first time the config allows it, and stays in use
        // afterwards.
        if (_keyboardActions == null && references.GlobalGameConfig.AllowUIControlFromKeyboard)
        {
            _keyboardActions = new UIAction(true);
        }

        return _keyboardActions != null ? _deviceActions.Values.Append(_keyboardActions) : _deviceActions.Values;
    }
}
