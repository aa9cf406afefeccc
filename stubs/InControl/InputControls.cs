// Stand-in for InControl's controls and devices (InputControlType, OneAxisInputControl, InputControl,
// TwoAxisInputControl, InputDevice, TouchInputDevice): a small working replacement, plain C#; not InControl's code.
// The host (or a test) sets a device's control values with InputDevice.SetControl; InputManager.UpdateInternal commits
// them once per frame, so IsPressed/WasPressed/WasReleased/Value describe this frame against the previous one.
// Host/test API: new InputDevice(string name), SetControl(InputControlType, float), LeftVibration/RightVibration.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// This stub holds far fewer members than InControl's InputControlType, so only the controls
    /// listed here can be set or read.
    /// </summary>
    public enum InputControlType
    {
        None = 0,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        Back, Start, Select, System, Options, Pause, Menu, Share, Home, View, Power, Command,
        // Signed axes: setting one sets its two halves (LeftStickX -0.5 = LeftStickLeft 0.5); they read right - left.
        LeftStickX, LeftStickY, RightStickX, RightStickY, DPadX, DPadY
    }

    /// <summary>One value per frame; pressed while |Value| is above StateThreshold.</summary>
    public class OneAxisInputControl
    {
        private bool _state;
        private bool _lastState;

        public float StateThreshold { get; set; } = 0.5f;

        public float Value { get; private set; }

        public float LastValue { get; private set; }

        public bool IsPressed => _state;

        public bool WasPressed => _state && !_lastState;

        public bool WasReleased => !_state && _lastState;

        public bool HasChanged => Value != LastValue;

        public ulong UpdateTick { get; private set; }

        internal void CommitValue(float value, ulong tick)
        {
            LastValue = Value;
            _lastState = _state;
            Value = value;
            _state = Math.Abs(value) > StateThreshold;
            UpdateTick = tick;
        }

        public override string ToString() => $"{Value:0.##}{(IsPressed ? " (pressed)" : "")}";
    }

    public class InputControl : OneAxisInputControl
    {
        public InputControl(InputControlType target)
        {
            Target = target;
        }

        public InputControlType Target { get; }

        public bool IsButton => Target is >= InputControlType.Action1 and <= InputControlType.Command
                                || Target is InputControlType.LeftBumper or InputControlType.RightBumper
                                    or InputControlType.LeftTrigger or InputControlType.RightTrigger
                                    or InputControlType.LeftStickButton or InputControlType.RightStickButton;
    }

    /// <summary>A stick-like pair: X, Y and their halves Up/Down/Left/Right.</summary>
    public class TwoAxisInputControl
    {
        public float X { get; private set; }

        public float Y { get; private set; }

        public Vector2 Vector => new Vector2(X, Y);

        public OneAxisInputControl Up { get; } = new OneAxisInputControl();

        public OneAxisInputControl Down { get; } = new OneAxisInputControl();

        public OneAxisInputControl Left { get; } = new OneAxisInputControl();

        public OneAxisInputControl Right { get; } = new OneAxisInputControl();

        internal void CommitValue(float x, float y, ulong tick)
        {
            X = x;
            Y = y;
            Up.CommitValue(Math.Max(y, 0f), tick);
            Down.CommitValue(Math.Max(-y, 0f), tick);
            Left.CommitValue(Math.Max(-x, 0f), tick);
            Right.CommitValue(Math.Max(x, 0f), tick);
        }

        public override string ToString() => $"({X:0.##}, {Y:0.##})";
    }

    public class InputDevice
    {
        /// <summary>The placeholder InputManager.ActiveDevice answers when no device has given input.</summary>
        public static readonly InputDevice Null = new InputDevice("None");

        private static readonly (InputControlType axis, InputControlType negative, InputControlType positive)[] s_axes =
        {
            (InputControlType.LeftStickX, InputControlType.LeftStickLeft, InputControlType.LeftStickRight),
            (InputControlType.LeftStickY, InputControlType.LeftStickDown, InputControlType.LeftStickUp),
            (InputControlType.RightStickX, InputControlType.RightStickLeft, InputControlType.RightStickRight),
            (InputControlType.RightStickY, InputControlType.RightStickDown, InputControlType.RightStickUp),
            (InputControlType.DPadX, InputControlType.DPadLeft, InputControlType.DPadRight),
            (InputControlType.DPadY, InputControlType.DPadDown, InputControlType.DPadUp)
        };

        private readonly Dictionary<InputControlType, InputControl> _controls = new Dictionary<InputControlType, InputControl>();
        private readonly Dictionary<InputControlType, float> _raw = new Dictionary<InputControlType, float>();
        // Strongest value set since the last commit: a press released before the frame still shows for one frame.
        private readonly Dictionary<InputControlType, float> _peak = new Dictionary<InputControlType, float>();

        public InputDevice(string name = "Controller")
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool IsAttached { get; internal set; }

        /// <summary>The InputManager tick of this device's last input change (0 = none yet).</summary>
        public ulong LastInputTick { get; private set; }

        public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();

        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();

        public TwoAxisInputControl DPad { get; } = new TwoAxisInputControl();

        /// <summary>Left stick or d-pad, whichever is pushed further on each axis.</summary>
        public TwoAxisInputControl Direction { get; } = new TwoAxisInputControl();

        public bool AnyButtonIsPressed => _controls.Values.Any(c => c.IsButton && c.IsPressed);

        /// <summary>Host/test API: the last vibration asked for (0 when stopped).</summary>
        public float LeftVibration { get; private set; }

        public float RightVibration { get; private set; }

        /// <summary>
        /// This stub creates and keeps a control for any type asked for, unlike InControl, which
        /// answers InputControl.Null for a control the device lacks. Here every lookup therefore
        /// gives a live control that is committed from then on.
        /// </summary>
        public InputControl GetControl(InputControlType controlType)
        {
            if (!_controls.TryGetValue(controlType, out InputControl control))
            {
                control = new InputControl(controlType);
                _controls[controlType] = control;
            }
            return control;
        }

        /// <summary>Host/test API: sets a control's value; the game sees it from the next InputManager update.</summary>
        public void SetControl(InputControlType controlType, float value)
        {
            foreach (var (axis, negative, positive) in s_axes)
            {
                if (axis == controlType)
                {
                    SetRaw(negative, Math.Max(-value, 0f));
                    SetRaw(positive, Math.Max(value, 0f));
                    return;
                }
            }
            SetRaw(controlType, value);
        }

        /// <summary>
        /// This stub only stores the strengths for the host to read back; unlike InControl, where a
        /// device passes them to its motors, nothing vibrates.
        /// </summary>
        public void Vibrate(float leftMotor, float rightMotor)
        {
            LeftVibration = leftMotor;
            RightVibration = rightMotor;
        }

        public void Vibrate(float intensity) => Vibrate(intensity, intensity);

        public void StopVibration() => Vibrate(0f, 0f);

        internal float ReadValue(InputControlType controlType) => _controls.TryGetValue(controlType, out InputControl control) ? control.Value : 0f;

        private void SetRaw(InputControlType controlType, float value)
        {
            _raw[controlType] = value;
            if (Math.Abs(value) > Math.Abs(_peak.GetValueOrDefault(controlType)))
            {
                _peak[controlType] = value;
            }
        }

        internal void ReleaseAll()
        {
            _raw.Clear();
            _peak.Clear();
        }

        internal void Commit(ulong tick)
        {
            var values = new Dictionary<InputControlType, float>();
            foreach (KeyValuePair<InputControlType, float> pair in _raw)
            {
                float peak = _peak.GetValueOrDefault(pair.Key);
                values[pair.Key] = pair.Value == 0f && peak != 0f ? peak : pair.Value;
            }
            _peak.Clear();
            foreach (var (axis, negative, positive) in s_axes)
            {
                if (values.ContainsKey(negative) || values.ContainsKey(positive))
                {
                    values[axis] = values.GetValueOrDefault(positive) - values.GetValueOrDefault(negative);
                }
            }
            bool input = false;
            foreach (InputControlType type in values.Keys.Union(_controls.Keys).ToArray())
            {
                InputControl control = GetControl(type);
                control.CommitValue(values.GetValueOrDefault(type), tick);
                input |= control.HasChanged;
            }
            float Axis(InputControlType type) => values.GetValueOrDefault(type);
            float Stronger(float a, float b) => Math.Abs(b) > Math.Abs(a) ? b : a;
            LeftStick.CommitValue(Axis(InputControlType.LeftStickX), Axis(InputControlType.LeftStickY), tick);
            RightStick.CommitValue(Axis(InputControlType.RightStickX), Axis(InputControlType.RightStickY), tick);
            DPad.CommitValue(Axis(InputControlType.DPadX), Axis(InputControlType.DPadY), tick);
            Direction.CommitValue(Stronger(LeftStick.X, DPad.X), Stronger(LeftStick.Y, DPad.Y), tick);
            if (input)
            {
                LastInputTick = tick;
            }
        }

        public override string ToString() => Name;
    }

    /// <summary>The touch screen as a device (the game skips it when it hands out devices).</summary>
    public class TouchInputDevice : InputDevice
    {
    }
}
