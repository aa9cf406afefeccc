// Stand-in for InControl's player actions (PlayerActionSet, PlayerAction, PlayerTwoAxisAction, binding sources,
// BindingListenOptions): a small working replacement, plain C#; not InControl's code.
// Each InputManager update, every live set reads its device and the keyboard: an action's value is the largest value
// of its bindings. Device bindings read the set's Device; when it has none, the most recently used attached device of
// IncludeDevices (minus ExcludeDevices) when IncludeDevices is not empty, else InputManager.ActiveDevice unless
// RequireDevice (the project's modified InControl: such a set never falls back to whichever pad was used last).
// Key bindings read the keyboard whatever the device.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public enum BindingSourceRejectionType
    {
    }

    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }

        public abstract string DeviceName { get; }

        /// <summary>This binding's value (0..1) for the given device (key bindings ignore it).</summary>
        public abstract float GetValue(InputDevice device);

        public abstract bool Equals(BindingSource other);

        public override bool Equals(object obj) => obj is BindingSource other && Equals(other);

        public override int GetHashCode() => Name.GetHashCode();

        public static bool operator ==(BindingSource a, BindingSource b) => ReferenceEquals(a, b) || (a is not null && b is not null && a.Equals(b));

        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);

        public override string ToString() => $"{DeviceName}: {Name}";
    }

    /// <summary>A key or key combination: 1 while all its keys are pressed.</summary>
    public class KeyBindingSource : BindingSource
    {
        private readonly Key[] _keys;

        public KeyBindingSource(params Key[] keys)
        {
            _keys = (keys ?? Array.Empty<Key>()).Distinct().ToArray();
        }

        public override string Name => string.Join(" + ", _keys);

        public override string DeviceName => "Keyboard";

        public override float GetValue(InputDevice device) => _keys.Length > 0 && _keys.All(Keyboard.IsPressed) ? 1f : 0f;

        public override bool Equals(BindingSource other) =>
            other is KeyBindingSource keys && keys._keys.Length == _keys.Length && keys._keys.All(_keys.Contains);
    }

    /// <summary>A control of the set's device.</summary>
    public class DeviceBindingSource : BindingSource
    {
        public DeviceBindingSource(InputControlType control)
        {
            Control = control;
        }

        public InputControlType Control { get; }

        public override string Name => Control.ToString();

        public override string DeviceName => "Controller";

        public override float GetValue(InputDevice device) => device?.ReadValue(Control) ?? 0f;

        public override bool Equals(BindingSource other) => other is DeviceBindingSource control && control.Control == Control;
    }

    /// <summary>How a listening action takes new bindings (kept; listening itself is only a flag here).</summary>
    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public bool UnsetDuplicateBindingsOnSet;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }

    public class PlayerAction : OneAxisInputControl
    {
        private readonly List<BindingSource> _bindings = new List<BindingSource>();

        public PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            owner?.AddAction(this);
        }

        public string Name { get; }

        public PlayerActionSet Owner { get; }

        public ReadOnlyCollection<BindingSource> Bindings => _bindings.AsReadOnly();

        public bool IsListeningForBinding { get; private set; }

        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));

        public void AddDefaultBinding(Key key) => AddDefaultBinding(new KeyBindingSource(key));

        public void AddDefaultBinding(BindingSource binding)
        {
            if (binding != null && !_bindings.Contains(binding))
            {
                _bindings.Add(binding);
            }
        }

        public void StopListeningForBinding() => IsListeningForBinding = false;

        internal float ReadValue(InputDevice device)
        {
            float value = 0f;
            foreach (BindingSource binding in _bindings)
            {
                value = Math.Max(value, binding.GetValue(device));
            }
            return value;
        }

        public override string ToString() => $"{Name} {base.ToString()}";
    }

    /// <summary>Two axes made of four actions: X = right - left, Y = up - down, clamped to the unit circle.</summary>
    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            NegativeXAction = negativeX;
            PositiveXAction = positiveX;
            NegativeYAction = negativeY;
            PositiveYAction = positiveY;
        }

        public PlayerAction NegativeXAction { get; }

        public PlayerAction PositiveXAction { get; }

        public PlayerAction NegativeYAction { get; }

        public PlayerAction PositiveYAction { get; }

        internal void Update(ulong tick)
        {
            var vector = Vector2.ClampMagnitude(new Vector2(PositiveXAction.Value - NegativeXAction.Value, PositiveYAction.Value - NegativeYAction.Value), 1f);
            CommitValue(vector.x, vector.y, tick);
        }
    }

    public abstract class PlayerActionSet
    {
        private readonly List<PlayerAction> _actions = new List<PlayerAction>();
        private readonly List<PlayerTwoAxisAction> _twoAxisActions = new List<PlayerTwoAxisAction>();

        protected PlayerActionSet()
        {
            InputManager.AttachPlayerActionSet(this);
        }

        /// <summary>The device this set reads; null = chosen each update (see the file's top comment).</summary>
        public InputDevice Device { get; set; }

        public List<InputDevice> IncludeDevices { get; } = new List<InputDevice>();

        public List<InputDevice> ExcludeDevices { get; } = new List<InputDevice>();

        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

        /// <summary>The project's modified InControl: true = never read InputManager.ActiveDevice as a fallback.</summary>
        public virtual bool RequireDevice => false;

        public bool Enabled { get; set; } = true;

        public bool IsDestroyed { get; private set; }

        /// <summary>The device read at the last update (InputDevice.Null when none).</summary>
        public InputDevice ActiveDevice { get; private set; } = InputDevice.Null;

        public PlayerAction CreatePlayerAction(string name) => new PlayerAction(name, this);

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            var action = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
            _twoAxisActions.Add(action);
            return action;
        }

        /// <summary>Stops updating this set.</summary>
        public void Destroy()
        {
            IsDestroyed = true;
            InputManager.DetachPlayerActionSet(this);
        }

        internal void AddAction(PlayerAction action) => _actions.Add(action);

        internal void Update(ulong tick)
        {
            ActiveDevice = FindDevice();
            foreach (PlayerAction action in _actions)
            {
                action.CommitValue(Enabled ? action.ReadValue(ActiveDevice) : 0f, tick);
            }
            foreach (PlayerTwoAxisAction action in _twoAxisActions)
            {
                action.Update(tick);
            }
        }

        private InputDevice FindDevice()
        {
            if (Device != null)
            {
                return Device;
            }
            if (IncludeDevices.Count == 0 && ExcludeDevices.Count == 0 && !RequireDevice)
            {
                return InputManager.ActiveDevice;
            }
            InputDevice found = null;
            foreach (InputDevice device in InputManager.Devices)
            {
                bool allowed = IncludeDevices.Count > 0 ? IncludeDevices.Contains(device) : !RequireDevice;
                if (allowed && !ExcludeDevices.Contains(device) && (found == null || device.LastInputTick > found.LastInputTick))
                {
                    found = device;
                }
            }
            return found ?? InputDevice.Null;
        }
    }
}
